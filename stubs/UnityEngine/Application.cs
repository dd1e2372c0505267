// Stand-in for Unity's Application, Screen, SystemInfo, PlayerPrefs (a JSON file), Debug, Caching and AsyncOperation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, NaCl = 12, LinuxPlayer = 13, FlashPlayer = 15
	}
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		public bool isDone { get { return m_isDone; } }
		/// <summary>
		/// Progress here is only ever 0 or 1, unlike Unity, which also reports values in between
		/// while the scene loads.
		/// </summary>
		public float progress { get { return m_isDone ? 1f : 0f; } }
	}

	public static class Application
	{
		internal static string s_loadedLevelName = "";
		/// <summary>
		/// isEditor, isPlaying and platform are fixed here, so code that branches on platform
		/// always takes the Linux player path, whatever machine runs it.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string persistentDataPath { get { return EngineLoop.PersistentDataPath; } }
		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static int loadedLevel { get { return EngineLoop.SceneNames == null ? -1 : EngineLoop.SceneNames.IndexOf(s_loadedLevelName); } }

		public static void LoadLevel(string name) { EngineLoop.RequestLevel(name); }
		public static void LoadLevel(int index) { EngineLoop.RequestLevel(LevelName(index)); }
		static string LevelName(int index)
		{
			List<string> names = EngineLoop.SceneNames;
			return names != null && index >= 0 && index < names.Count ? names[index] : index.ToString();
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			EngineLoop.AtEndOfFrame(() =>
			{
				if (EngineLoop.SceneBuilder == null || !EngineLoop.SceneBuilder(name))
				{
					Debug.LogError("no such scene: " + name);
				}
				op.m_isDone = true;
			});
			return op;
		}

		public static void Quit()
		{
			if (EngineLoop.QuitRequested)
			{
				return;
			}
			EngineLoop.QuitRequested = true;
			// Unlike Unity, Quit does not end the process: it only sets QuitRequested and sends
			// OnApplicationQuit at once, and frames keep running for as long as the host calls
			// RunFrame.
			EngineLoop.SendToAll("OnApplicationQuit");
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		public static void SetResolution(int w, int h, bool full)
		{
			width = w;
			height = h;
			fullScreen = full;
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
		public static string graphicsDeviceVendor { get { return "none (stand-in)"; } }
		public static string graphicsDeviceVersion { get { return "stand-in 1.0"; } }
	}

	public static class PlayerPrefs
	{
		internal class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}
		internal static Store s_values;

		static string FilePath { get { return Path.Combine(EngineLoop.PersistentDataPath, "playerprefs.json"); } }

		static Store Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
				}
				return s_values;
			}
		}

		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
		static void Remove(string key)
		{
			Values.ints.Remove(key);
			Values.floats.Remove(key);
			Values.strings.Remove(key);
		}
		/// <summary>
		/// Each Set writes the whole file straight away, whereas Unity keeps changes in memory
		/// until Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); Values.ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); Values.floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); Values.strings[key] = value ?? ""; Save(); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.strings.TryGetValue(key, out string v) ? v : defaultValue; }
		public static bool HasKey(string key) { return Values.ints.ContainsKey(key) || Values.floats.ContainsKey(key) || Values.strings.ContainsKey(key); }
	}

	public static class Debug
	{
		static readonly object s_lock = new object();
		public static bool isDebugBuild { get { return true; } }
		static void Write(string text)
		{
			lock (s_lock)
			{
				if (EngineLoop.Output != null)
				{
					EngineLoop.Output(text);
				}
			}
		}
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Write("warning: " + message); }
		public static void LogError(object message) { Write("error: " + message); }
		/// <summary>
		/// DrawRay draws nothing in this stub.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Caching
	{
		public static bool enabled { get; set; } = true;
		public static bool ready { get { return true; } }
	}
}
