using System;
using UnityEngine;

/// <summary>
/// App-wide settings asset (Resources/SystemSettings), referenced by Globals.m_systemSettings.
/// </summary>
public class SystemSettings : ScriptableObject
{
	[Serializable]
	public class OnlineSettings
	{
		// Turns on the turn-based Session.
		public bool m_isEnabled;
		// Base URL of the game server (players, sessions, turns, text).
		public string m_urlBase;
	}

	[Serializable]
	public class DebugSettings
	{
		// Jenkins job URL; "/buildWithParameters" is appended.
		public string m_jenkinsUrlBase;
		// Smoke test list; "/<name>" is one test.
		public string m_smoketestUrlBase;
		// A smoke test run from the command line starts once realtimeSinceStartup passes this.
		public float m_smoketestWaitStartSec;
	}

	public bool m_enableDebugMenu;
	public OnlineSettings m_onlineSettings = new OnlineSettings();
	public DebugSettings m_debugSettings = new DebugSettings();
}
