using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as the player does, in a fresh persistent data folder, with the game's process-wide
// singletons made anew.
public static class Game
{
	// The server stand-in, started once in this process on a free loopback port; the game is pointed at it.
	public static readonly string ServerData = Path.Combine(Path.GetTempPath(), "duck-tests", "server-" + Guid.NewGuid().ToString("N"));
	public static readonly string ServerUrl = StartServer();

	static string StartServer()
	{
		int port = FreePort();
		new Thread(() => new Server(ServerData).Run(port)) { IsBackground = true }.Start();
		string url = "http://127.0.0.1:" + port + "/";
		Start.ServerUrl = url;
		Environment.SetEnvironmentVariable("S3_SERVICE_URL", url.TrimEnd('/'));
		Thread.Sleep(200);
		return url;
	}

	// A loopback port nothing listens on.
	public static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	public static string Boot(string data = null)
	{
		Start.ServerUrl = ServerUrl;
		data = data ?? Path.Combine(Path.GetTempPath(), "duck-tests", Guid.NewGuid().ToString("N"));
		EngineLoop.PersistentDataPath = data;
		EngineLoop.RethrowExceptions = true;
		Singleton<ApplicationManager>.Destroy();
		Singleton<SaveLoadManager>.Destroy();
		Singleton<EntityDefine>.Destroy();
		Singleton<L8N>.Destroy();
		Singleton<FileSystem>.Destroy();
		Singleton<BundleMgr>.Destroy();
		Start.Boot();
		return data;
	}

	public static GameObject Find(string name)
	{
		return GameObject.Find(name) ?? GameObject.Find(name + "(Clone)");
	}

	public static void Frames(int count)
	{
		EngineLoop.RunFrames(count);
	}

	// A button press as the player types it: down for a frame, then up.
	public static void Press(string button)
	{
		Input.SetButton(button, true);
		Frames(1);
		Input.SetButton(button, false);
		Frames(1);
	}

	// What NGUI does when a button is clicked: its UIButtonMessage fires. The path starts with the
	// root's name.
	public static void Click(string path)
	{
		string[] parts = path.Split('/', 2);
		Find(parts[0]).transform.Find(parts[1]).GetComponent<UIButtonMessage>().OnClick();
		Frames(30);
	}

	// The splash and title animations end, as their animation events report it.
	public static void ToSaveSlots()
	{
		foreach (string message in new[] { "FinishEALogo", "FinishController", "StartTitlePanel", "FinishTitleBanner", "FinishTitle" })
		{
			Find("splash_screen").SendMessage(message);
			Frames(1);
		}
		Frames(30);
	}

	public static string ProfilesXml(string data)
	{
		string path = Path.Combine(data, "profiles.xml");
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}
}
