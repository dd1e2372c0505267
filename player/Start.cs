// The start: what Unity does for the game here. It builds the scenes from the project's prefabs, sets the
// inspector values a scene would hold from this machine's settings, and prints what is on the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Start
{
	// The game's server stand-in; the code's own default address is never used.
	public static string ServerUrl = Environment.GetEnvironmentVariable("DUCK_SERVER_URL") ?? "http://127.0.0.1:8080/";
	const string k_settingsServer = "http://127.0.0.1:8080";

	public static void Boot()
	{
		EngineLoop.Reset();
		// Game pads by the names the engine would report, comma-separated, e.g. DUCK_JOYSTICKS="NVIDIA Controller".
		Input.SetJoystickNames((Environment.GetEnvironmentVariable("DUCK_JOYSTICKS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries));
		EngineLoop.SceneBuilder = BuildScene;
		// The scene is built at the end of the first frame and starts in the second.
		Application.LoadLevel("menu");
		EngineLoop.RunFrames(2);
	}

	// "menu" and level_1_1 .. level_1_4, as the game's Application.LoadLevel calls name them.
	public static bool BuildScene(string name)
	{
		string scene = name == "menu" ? "scenes/menu" : name.StartsWith("level_1_") ? "scenes/level" : null;
		TextAsset file = scene == null ? null : Resources.Load(scene) as TextAsset;
		if (file == null)
		{
			return false;
		}
		SystemSettings settings = Resources.Load("SystemSettings") as SystemSettings;
		string server = ServerUrl.TrimEnd('/');
		settings.m_onlineSettings.m_urlBase = settings.m_onlineSettings.m_urlBase.Replace(k_settingsServer, server);
		settings.m_debugSettings.m_smoketestUrlBase = settings.m_debugSettings.m_smoketestUrlBase.Replace(k_settingsServer, server);
		settings.m_debugSettings.m_jenkinsUrlBase = settings.m_debugSettings.m_jenkinsUrlBase.Replace(k_settingsServer, server);
		// Prefabs every scene holds (the audio manager) come first: the scene's Awakes use them.
		ArrayList extra = ((Hashtable)MiniJSON.jsonDecode(file.text))["extra"] as ArrayList;
		foreach (string prefab in extra ?? new ArrayList())
		{
			UnityEngine.Object.Instantiate(Resources.Load(prefab)).name = prefab;
		}
		EngineLoop.LoadScene(scene);
		Globals globals = (Globals)UnityEngine.Object.FindObjectOfType(typeof(Globals));
		if (globals != null)
		{
			globals.mURLRoot = ServerUrl;
		}
		return true;
	}

	// The active menus, dialogs, labels and sprites, the ducks in play, and what IMGUI drew (the on-screen console among it).
	public static string Screen()
	{
		StringBuilder text = new StringBuilder();
		foreach (GameObject root in EngineLoop.Roots())
		{
			Print(root.transform, root.name, text);
		}
		foreach (string line in EngineLoop.GuiLines)
		{
			text.AppendLine("gui: " + line);
		}
		return text.ToString();
	}

	static void Print(Transform node, string path, StringBuilder text)
	{
		if (!node.gameObject.activeInHierarchy)
		{
			return;
		}
		foreach (Component c in node.GetComponents<Component>())
		{
			if (c is UILabel)
			{
				text.AppendLine(path + " label: " + ((UILabel)c).text);
			}
			else if (c is UISprite && !string.IsNullOrEmpty(((UISprite)c).spriteName))
			{
				text.AppendLine(path + " sprite: " + ((UISprite)c).spriteName);
			}
			else if (c is UIMenuBase || c is UIDialogBase || c is Duck)
			{
				text.AppendLine(path + " " + c.GetType().Name);
			}
		}
		foreach (Transform child in node)
		{
			Print(child, path + "/" + child.name, text);
		}
	}

	// Lines the on-screen console gained since the last call.
	static List<string> s_seen = new List<string>();
	public static IEnumerable<string> NewConsoleLines()
	{
		List<string> now = new List<string>();
		foreach (string line in OnscreenConsole.LogMessages)
		{
			now.Add(line);
		}
		int start = s_seen.Count == 0 ? 0 : now.LastIndexOf(s_seen[s_seen.Count - 1]) + 1;
		s_seen = now;
		return now.GetRange(start, now.Count - start);
	}
}
