using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// Telemetry (job 28), the online Session and the localization download (job 26b), against the server stand-in.
public class ServerJobsTests
{
	// One tier's record, through the calls GameController makes at a tier's start and end.
	static void PlayTier(int tier)
	{
		TelemetryManager telemetry = MonoSingleton<TelemetryManager>.Instance;
		Game.Frames(1);
		telemetry.OnStartOfTier(0, tier);
		telemetry.OnTriggerTrip(TelemetryManager.TriggerTypes.CATCH, string.Empty, 0);
		telemetry.OnEndOfTier();
	}

	static int Records(string serverData, int tier, int chapter = 0)
	{
		string log = Path.Combine(serverData, "telemetry.log");
		return File.Exists(log) ? Regex.Matches(File.ReadAllText(log), "\"chapterID\":" + chapter + ",\"tierID\":" + tier + ",").Count : 0;
	}

	[Fact]
	public void TierRecordIsPostedWhenSharingIsOn()
	{
		Game.Boot();
		Game.ToSaveSlots();
		PlayTier(41);
		Game.Frames(5);
		Assert.Equal(1, Records(Game.ServerData, 41));
		// A record's text reaches the server whole, whatever its characters.
		BasicHTTPClientInterface.AddRecord("{\"chapterID\":0,\"tierID\":44,\"note\":\"#1 & 2+3\"}");
		Game.Frames(5);
		Assert.Contains("\"tierID\":44,\"note\":\"#1 & 2+3\"}", File.ReadAllText(Path.Combine(Game.ServerData, "telemetry.log")));

		// Chapter 2's one tier is posted when Next Chapter loads the next level.
		LevelTests.Enter(2, p => Singleton<SaveLoadManager>.Instance.PurchaseAcceptanceCount = 1);
		LevelTests.Begin();
		int posted = Records(Game.ServerData, 1, 1);
		LevelTests.Answer("end_of_chapter", "btn_next_chapter");
		LevelTests.Until(() => Application.loadedLevelName == "level_1_3");
		Game.Frames(5);
		Assert.Equal(posted + 1, Records(Game.ServerData, 1, 1));
	}

	[Fact]
	public void NothingIsPostedWhenSharingIsOff()
	{
		Game.Boot();
		Game.ToSaveSlots();
		Singleton<SaveLoadManager>.Instance.OKToTransmitTelemetry = false;
		PlayTier(42);
		Game.Frames(5);
		Assert.Equal(0, Records(Game.ServerData, 42));
	}

	[Fact]
	public void FailedPostIsRetried()
	{
		int port = Game.FreePort();
		Game.Boot();
		Globals.Instance.mURLRoot = "http://127.0.0.1:" + port + "/";
		Game.ToSaveSlots();
		PlayTier(43);
		Game.Frames(5);
		string data = Path.Combine(Game.ServerData, "late-" + port);
		new Thread(() => new Server(data).Run(port)) { IsBackground = true }.Start();
		Thread.Sleep(200);
		Game.Frames(60);
		Assert.Equal(1, Records(data, 43));
	}

	[Fact]
	public void OnlineSessionGetsNewPlayerAndSession()
	{
		List<string> log = new List<string>();
		Game.Boot();
		Globals.Instance.m_systemSettings.m_onlineSettings.m_isEnabled = true;
		EngineLoop.Output = log.Add;
		try
		{
			// Session sits on the global object of the menu scene, loaded again with the setting on.
			Application.LoadLevel("menu");
			Game.Frames(6);
		}
		finally
		{
			EngineLoop.Output = Console.WriteLine;
		}
		Assert.Contains(log, line => Regex.IsMatch(line, "^Created idplayers=[1-9]"));
		Assert.Contains(log, line => Regex.IsMatch(line, "^Created idgames=[1-9]"));
	}

	[Fact]
	public void LocalizationTableIsDownloadedAndCached()
	{
		string data = Game.Boot();
		Game.ToSaveSlots();
		Assert.Equal("Chapter 1", L8N.Get("chapter_name_1"));
		Assert.Contains("Chapter 1", File.ReadAllText(Path.Combine(data, "_json", "l8n.txt")));

		// The cache reads back as downloaded: an empty translation keeps its place, quotes and backslashes their text.
		string served = Path.Combine(Game.ServerData, "text.json");
		File.WriteAllText(served, "{\"lang\": [\"SKIP\", \"SKIP\", \"a\", \"b\"], \"en\": [\"English\", \"en\", \"\", \"Say \\\"quack\\\" \\\\o/\"]}");
		try
		{
			data = Game.Boot();
			Game.ToSaveSlots();
		}
		finally
		{
			File.Delete(served);
		}
		Game.Boot(data);
		Game.ToSaveSlots();
		Assert.Equal("Say \"quack\" \\o/", L8N.Get("b"));
	}

	[Fact]
	public void CachedLocalizationTableIsUsedWithoutDownload()
	{
		string data = Game.Boot();
		Directory.CreateDirectory(Path.Combine(data, "_json"));
		File.WriteAllText(Path.Combine(data, "_json", "l8n.txt"), "{\"lang\": [\"SKIP\", \"SKIP\", \"chapter_name_1\",], \"en\": [\"English\", \"en\", \"Cached chapter\",],}");
		Game.ToSaveSlots();
		Assert.Equal("Cached chapter", L8N.Get("chapter_name_1"));
	}
}
