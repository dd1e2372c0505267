/*
 * Collects timestamped log messages in a singleton list and draws them in an on-screen box on each
 * GUI pass. The view reads the console's own list through the static LogMessages property, so
 * logging and drawing share one ArrayList.
 */
using System.Collections;
using UnityEngine;

//simple console for use on test devices where I can't actually see the console
public class OnscreenConsole: Singleton<OnscreenConsole>
{
	private const int MESSAGE_COUNT = 25;
	ArrayList messages;
	public OnscreenConsole()
	{
		messages = new ArrayList();
	}

	public static void Log(string s)
	{
		Instance.LocalLog(s);
	}

	public static ArrayList LogMessages
	{
		get{ return Instance.messages;}
	}

	void LocalLog(string s)
	{
		if(messages.Count > MESSAGE_COUNT)
		{
			messages.RemoveRange(0,(messages.Count - MESSAGE_COUNT-1));
		}
		// The prefix is seconds since startup with two decimals, e.g. "12.35 loaded".
		string t = Time.realtimeSinceStartup.ToString("F2");

		messages.Add(string.Format("{0} {1}",t,s));
	}
}

public class OnscreenConsoleView : MonoSingleton<OnscreenConsoleView>
{
	GUIStyle		m_GUIStyle;
	private Color	m_colorText = Color.white;
	private bool	m_isVisible = true;

	public static bool IsVisible
	{
		get { return Instance.m_isVisible; }
		set { Instance.m_isVisible = value; }
	}

	void OnGUI()
	{
		if( m_isVisible )
		{
			Rect rect = new Rect( 20.0f, 20.0f, Screen.width - 40.0f, Screen.height - 40.0f );

			ArrayList messages = OnscreenConsole.LogMessages;
			// Built lazily here because GUI.skin can only be read inside OnGUI.
			if( m_GUIStyle == null )
			{
				m_GUIStyle = new GUIStyle( GUI.skin.label );
				m_GUIStyle.normal.textColor = m_colorText;
			}		
			GUI.color = Color.black;
			GUI.Box( rect,"Log" );
			GUI.color = m_colorText;
			for( int i = 0; i < messages.Count; ++i )
			{				
				GUI.Label( rect, (string)messages[i], m_GUIStyle );			
				// Each line steps down 12 pixels while the rect keeps its full height.
				rect.y = rect.y + 12.0f;
			}
		}
	}
}
