using UnityEngine;
using System.IO;
using System.Runtime.CompilerServices;
using System.Timers;

//***************************************************************************************************

[AddComponentMenu("Scripts/Misc/Globals")]
public class Globals : MonoSingleton<Globals>
{
	/// <summary>
	/// Number of ducks in one brace; hidden from the Inspector, and static, so it is the same for
	/// every instance.
	/// </summary>
	[HideInInspector]
	public static int k_ducksInBraceCount = 5;
    private static string k_defaultURL = "http://203.0.113.10";

    public bool forbidGUI;
    public bool m_hideDevelopmentUI;
    public bool m_skipTitleSequence;
    public bool m_showGatchaMachine = true;
    public string mURLRoot = k_defaultURL;

	[HideInInspector]
	public int m_changelist = -1;

    private string chapterName;
	public SystemSettings m_systemSettings;

    public string URLRoot
    {
        get
        {
            // Any configured root shorter than 12 characters is treated as unset, and the default
            // address is returned instead.
            if (mURLRoot.Length < 12) // 12 is abitrary. it is meant to be "http://xxxxxx"
            {
                return k_defaultURL;
            }

            return mURLRoot;
        }
    }

	protected override void Awake()
	{
		// -1 means no changelist; only a non-negative value is logged below.
		m_changelist = -1;
		GetChangelist(ref m_changelist);


		if (m_changelist >= 0)
		{
			Debug.Log("CL#" + m_changelist);
		}

		// These run in Awake so they will happen before Start on all other scripts
		GameAwake();
	}

	private void Start() 
	{
		GameStart();
	}

    private static void GetChangelist(ref int changelist)
    {
	    // GENERATED! Don't edit by hand!
		changelist=105050;
    }

	private static void GameAwake()
	{
		// Creating the application manager here means it exists before any other script's Start
		// runs.
		Singleton<ApplicationManager>.Create();
		SmokeTestMgr.Awake();
		MonoSingleton<DebugMenu>.Create();
	}

	protected void GameStart()
	{
	}

	protected override void OnApplicationQuit()
	{
	}

	private void Update()
	{
		// Do not guard with "if enabled" as this script has OnDestroy cleanup - gah
		SmokeTestMgr.Update();
	}

	private void OnDestroy()
	{
		Startup.OnDestroy();
	}
}
