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
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		new Thread(() => new Server(ServerData).Run(port)) { IsBackground = true }.Start();
		string url = "http://127.0.0.1:" + port + "/";
		Start.ServerUrl = url;
		Environment.SetEnvironmentVariable("S3_SERVICE_URL", url.TrimEnd('/'));
		Thread.Sleep(200);
		return url;
	}

	public static string Boot(bool skipTitle = false)
	{
		Start.ServerUrl = ServerUrl;
		string data = Path.Combine(Path.GetTempPath(), "duck-tests", Guid.NewGuid().ToString("N"));
		EngineLoop.PersistentDataPath = data;
		EngineLoop.RethrowExceptions = true;
		Singleton<ApplicationManager>.Destroy();
		Singleton<SaveLoadManager>.Destroy();
		Singleton<EntityDefine>.Destroy();
		Start.Boot();
		if (skipTitle)
		{
			Globals.Instance.m_skipTitleSequence = true;
		}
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
}
