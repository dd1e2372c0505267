using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmokeTestWindow : MonoBase
{
	#region properites and fields
	/// <summary>
	/// whether closing the window is requested.
	/// </summary>
	protected bool m_isRequestClose = false;
	protected Rect windowRect = new Rect(100.0f, 100.0f, 200.0f, 50.0f);

	/// <summary>
	/// Current test name
	/// </summary>
	protected string m_testName = string.Empty;

	/// <summary>
	/// scroll position for history display.
	/// </summary>
	protected Vector2 m_historyScrollPos = new Vector2();

	/// <summary>
	/// existing tests on server
	/// </summary>
	protected List<string> m_serverTests = new List<string>();
	#endregion

	#region Debug Menu hooks
	/// <summary>
	/// Pops up the smoke test window
	/// </summary>
	[DebugMenuItem("QA/Smoke Test")]
	public static void PopupSmokeTestWindow()
	{
		// Spawns a window and fills its list from the server.
		SmokeTestWindow win = ObjectCacheManager.Spawn<SmokeTestWindow>(Vector3.zero, default(Quaternion));
		
		win.GetTests();
	}
	#endregion

	#region UI callback
	/// <summary>
	/// Callback function for UI elements. Draws the smoke test window.
	/// </summary>
	void OnGUI()
	{
		// After Cancel, the window is no longer drawn.
		if(m_isRequestClose)
		{
			return;
		}

		// The returned rect keeps the dragged position across frames.
		windowRect = GUILayout.Window(0, windowRect, DoWindow, "Smoke Test");
	}
	#endregion

	protected void GetTests()
	{
		AsyncWWW w = new AsyncWWW(Rest.Get(Globals.Instance.m_systemSettings.m_debugSettings.m_smoketestUrlBase));

		w.m_onFinishListeners += (x) =>
		{
			Debug.Log("DONE!");

			AsyncWWW aw = x as AsyncWWW;

			if(aw.m_www.error != null)
			{
				Debug.Log("Failed to get smoke tests: " + aw.m_www.error);
				return;
			}else
			{
				Hashtable hash = MiniJSON.jsonDecode(aw.m_www.text) as Hashtable;

				// The server's list sits under the "__root__" key. Entries that are not strings
				// are logged and skipped.
				ArrayList arr = hash["__root__"] as ArrayList;

				foreach(object o in arr)
				{
					string str = o as string;

					if(str != null)
					{
						// AddUnique stops repeated refreshes from duplicating names.
						m_serverTests.AddUnique(str);
					}else
					{
						Debug.Log("other " + o);
					}
				}
			}
		};
	}

	protected void ClearInputFields()
	{
		m_testName = string.Empty;
	}

	/// <summary>
	/// Draws the window content.
	/// </summary>
	/// <param name='windowID'>
	/// Window identifier.
	/// </param>
	private void DoWindow(int windowID)
	{
		bool bAction = Globals.Instance.m_changelist >= 0;

		bAction = true;
		bool isUploaded = false;

		if(bAction)
		{

			m_testName = GUILayoutUtil.LabeledTextField("Name:", m_testName);
			// Upload is offered only for a non-empty name.
			if(m_testName != string.Empty)
			{
				isUploaded = GUILayout.Button("Upload");

				if(isUploaded)
				{
					SmokeTestMgr.Upload(m_testName);

					// Clearing the name hides the Upload button on the next draw.
					ClearInputFields();
				}
			}
		}

		// show server tests
		GUILayout.Label("Tests:");		
		m_historyScrollPos = GUILayout.BeginScrollView(m_historyScrollPos, false, true, GUILayout.Height(80.0f));
		foreach(string f in m_serverTests)
		{
			if( GUILayout.Button(f))
			{
				// Only loads the test into the shared recorder and reseeds the generator; no run
				// is started.
				SmokeTestMgr.Download(f);
			}
		}
		GUILayout.EndScrollView();

		// An upload also triggers a refresh of the server list.
		if(isUploaded || GUILayout.Button("Refresh"))
		{
			GetTests();
		}

		m_isRequestClose |= GUILayout.Button("Cancel");

		// Called last so the controls drawn above get clicks before dragging.
		GUI.DragWindow();
	}
}
