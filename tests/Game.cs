using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as the player does, in a fresh persistent data folder, with the game's process-wide
// singletons made anew.
public static class Game
{
	public static string Boot(bool skipTitle = false)
	{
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
