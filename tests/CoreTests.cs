using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Pinball;
using UnityEngine;
using Xunit;

// The core jobs (issues 2-4) through the game's own classes: singletons, AsyncMgr, state machines,
// the object pool, seeded loot, the command line, localization and menu buttons.
public class CoreTests
{
	static PlayerProfile NewProfile()
	{
		Singleton<SaveLoadManager>.Instance.InitSaveData();
		Singleton<SaveLoadManager>.Instance.SetCurrentPlayerIndex(0);
		return Singleton<SaveLoadManager>.Instance.GetPlayerProfile(0);
	}

	[Fact]
	public void MonoSingletonIsFoundInTheSceneOrMadeUnderTheDynamicRoot()
	{
		Game.Boot();
		// The menu scene holds a UIMenuStack: the singleton is that object, not a new one.
		Assert.Same(GameObject.Find("UIMenuStack"), UIMenuStack.Instance.gameObject);
		Assert.Null(UIMenuStack.Instance.transform.parent);
		// No AsyncMgr in the scene: one is made, named after the type, under _DynamicObjectRoot, once.
		AsyncMgr made = AsyncMgr.Instance;
		Assert.Equal("_AsyncMgr", made.name);
		Assert.Equal("_DynamicObjectRoot", made.transform.parent.name);
		Assert.Same(made, AsyncMgr.Instance);
		Assert.Single(DynamicObjectRootChildren("_AsyncMgr"));
		// Once destroyed, the next use makes a fresh one.
		UnityEngine.Object.Destroy(made.gameObject);
		Game.Frames(1);
		Assert.NotSame(made, AsyncMgr.Instance);
		Assert.Single(DynamicObjectRootChildren("_AsyncMgr"));
	}

	static List<Transform> DynamicObjectRootChildren(string name)
	{
		List<Transform> found = new List<Transform>();
		foreach (Transform child in DynamicObjectRoot.Instance.transform)
		{
			if (child.name == name)
			{
				found.Add(child);
			}
		}
		return found;
	}

	[Fact]
	public void AsyncMgrRunsTheNextRoutineOnlyAfterTheConnectedWorkFinished()
	{
		Game.Boot();
		List<string> log = new List<string>();
		AsyncSemaphore sem = new AsyncSemaphore();
		AsyncCoroutine first = new AsyncCoroutine(Steps(log, "first", 0.5f));
		first.Connect(sem);
		int finished = 0, counterSeen = -1;
		first.m_onFinishListeners += work => { finished++; counterSeen = sem.Counter; };
		AsyncMgr.Instance.YieldAndWaitStartCoroutine(Steps(log, "second", 0f), sem);

		Game.Frames(10);
		Assert.Equal(new[] { "first start" }, log);
		Assert.False(first.isDone);
		Assert.Equal(0f, first.progress);
		Assert.Equal(1, sem.Counter);

		Game.Frames(40);
		Assert.True(first.isDone);
		Assert.Equal(1f, first.progress);
		// OnFinish once, with the count already released; then the waiting routine ran to its end.
		Assert.Equal(1, finished);
		Assert.Equal(0, counterSeen);
		Assert.Equal(new[] { "first start", "first end", "second start", "second end" }, log);
		Game.Frames(2);
		Assert.Equal(0, sem.Counter);
		Assert.Empty(AsyncMgr.Instance.GetAsyncWork());
		Assert.Equal(1, finished);
	}

	static IEnumerator Steps(List<string> log, string name, float wait)
	{
		log.Add(name + " start");
		yield return null;
		yield return Inner(wait);
		log.Add(name + " end");
	}

	static IEnumerator Inner(float wait)
	{
		yield return new WaitForSeconds(wait);
		yield return null;
	}

	[Fact]
	public void ExperienceMeterFillsTheBarLevelsUpAndAwardsTokensOverFrames()
	{
		Game.Boot();
		PlayerProfile profile = NewProfile();
		int tokens = profile.m_tokenCount;
		GameObject panel = new GameObject("xp_panel");
		panel.SetActive(false);
		UIExperienceMeter meter = panel.AddComponent<UIExperienceMeter>();
		meter.m_barBody = Child<UISprite>(panel, "bar_body");
		meter.m_barTip = Child<UISprite>(panel, "bar_tip");
		meter.m_levelNumberLabel = Child<UILabel>(panel, "level_number");
		meter.m_tokenCounterLabel = Child<UILabel>(panel, "token_count");
		meter.m_xpTotalsLabel = Child<UILabel>(panel, "xp_totals");
		meter.m_worldLoc = panel.transform;
		panel.SetActive(true);
		Game.Frames(2);
		Assert.Equal("1", meter.m_levelNumberLabel.text);
		Assert.Equal("0/500", meter.m_xpTotalsLabel.text);
		Assert.False(meter.IsAnimating());

		// 600 points on a 500-point level: the bar grows over 0.75 s, drains, and the level goes up.
		meter.AddValue(600);
		Game.Frames(20);
		Assert.True(meter.IsAnimating());
		Assert.InRange(meter.m_barBody.fillAmount, 0.3f, 0.99f);
		Assert.Equal("500/500", meter.m_xpTotalsLabel.text);
		// At 1 s the full bar is draining, still on level 1.
		Game.Frames(40);
		Assert.InRange(meter.m_barBody.fillAmount, 0.3f, 0.99f);
		Assert.Equal("1", meter.m_levelNumberLabel.text);
		Game.Frames(40);
		Assert.Equal("2", meter.m_levelNumberLabel.text);
		Assert.Equal(2, profile.PlayerExperience.Level);
		Assert.Equal(100, profile.PlayerExperience.LevelScore);
		// The level's token comes one second later, then the bar grows to the carried-over 100/1000.
		Assert.Equal(tokens, profile.m_tokenCount);
		Game.Frames(62);
		Assert.Equal(tokens + 1, profile.m_tokenCount);
		Assert.Equal("x" + (tokens + 1), meter.m_tokenCounterLabel.text);
		Game.Frames(60);
		Assert.False(meter.IsAnimating());
		Assert.Equal(0.1f, meter.m_barBody.fillAmount, 3);
		Assert.Equal("100/1000", meter.m_xpTotalsLabel.text);
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<T>();
	}

	[Fact]
	public void MenuButtonsReachTheirHandlersAndTheDeleteModeChangesOnTheNextFrame()
	{
		Game.Boot();
		UIMenuController.Instance.SwitchMenu("save_game", new EventArguments());
		Game.Frames(2);
		UIMenuMain menu = Assert.IsType<UIMenuMain>(UIMenuController.Instance.GetCurrentMenu());
		Assert.False(menu.m_deleteButtons[0].gameObject.activeSelf);

		// "Ok" on the manage button sends its UIButtonMessage (OnManageClicked) to the menu.
		Assert.Same(menu.m_manageButton, menu.m_manageButton.ProcessButtonEvent("Ok"));
		Assert.False(menu.m_deleteButtons[0].gameObject.activeSelf);
		Game.Frames(1);
		Assert.All(menu.m_deleteButtons, b => Assert.True(b.gameObject.activeSelf && b.IsEnabled));
		Assert.False(menu.m_manageButton.gameObject.activeSelf);
		Assert.True(menu.m_manageCancelButton.IsSelected);
		Assert.Same(menu.m_manageCancelButton, menu.m_currentFocusButton);

		// Up from cancel moves the selection along the button's link; Ok on cancel leaves delete mode.
		UIButtonController up = menu.m_manageCancelButton.ProcessButtonEvent("Up");
		Assert.Same(menu.m_deleteButtons[2], up);
		Assert.True(up.IsSelected);
		Assert.False(menu.m_manageCancelButton.IsSelected);
		menu.m_manageCancelButton.ProcessButtonEvent("Ok");
		Game.Frames(1);
		Assert.All(menu.m_deleteButtons, b => Assert.False(b.gameObject.activeSelf));
		Assert.True(menu.m_manageButton.gameObject.activeSelf);
		Assert.False(menu.m_manageCancelButton.gameObject.activeSelf);
	}

	[Fact]
	public void MenuStackReusesADespawnedMenuInstance()
	{
		Game.Boot();
		UIMenuBase splash = UIMenuController.Instance.GetCurrentMenu();
		UIMenuController.Instance.SwitchMenu("save_game", new EventArguments());
		Game.Frames(2);
		UIMenuBase saveGame = UIMenuController.Instance.GetCurrentMenu();
		Assert.IsType<UIMenuMain>(saveGame);
		Assert.False(splash.gameObject.activeSelf);
		UIMenuController.Instance.SwitchMenu("trophy_room", new EventArguments());
		Game.Frames(2);
		UIMenuBase trophyRoom = UIMenuController.Instance.GetCurrentMenu();
		Assert.IsType<UIMenuTrophyRoom>(trophyRoom);
		// The menu left is despawned: kept, but inactive.
		Assert.True(saveGame != null);
		Assert.False(saveGame.gameObject.activeSelf);

		UIMenuController.Instance.GetBack(new EventArguments());
		Game.Frames(2);
		Assert.Same(saveGame, UIMenuController.Instance.GetCurrentMenu());
		Assert.True(saveGame.gameObject.activeInHierarchy);
		Assert.False(trophyRoom.gameObject.activeSelf);

		UIMenuController.Instance.SwitchMenu("trophy_room", new EventArguments());
		Game.Frames(2);
		Assert.Same(trophyRoom, UIMenuController.Instance.GetCurrentMenu());
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(UIMenuTrophyRoom)));
	}

	[Fact]
	public void SameSeedGivesTheSameGatchaDraw()
	{
		Game.Boot();
		GameObject tiers = new GameObject("tiers"), chapter = new GameObject("chapter_1");
		chapter.transform.parent = tiers.transform;
		ChapterControlComponent control = chapter.AddComponent<ChapterControlComponent>();
		control.m_availableLoot = new List<LootDefine.LootID> { LootDefine.LootID.EGentlemanBeard, LootDefine.LootID.EGentlemanGlasses,
			LootDefine.LootID.EGentlemanHat, LootDefine.LootID.EGentlemanTie };
		for (int i = 0; i < 3; i++)
		{
			GameObject box = new GameObject("loot_box_" + i);
			box.transform.parent = chapter.transform;
			box.AddComponent<PinballGameObject>();
			box.AddComponent<Looter>();
			box.SetActive(i != 2);
		}
		// The level's game controller takes the chapter and starts the profile.
		PinballTests.LevelControllers(tiers);

		RandomExt.Init(1234);
		List<LootDefine.LootID> first = new List<LootDefine.LootID>(control.GatchaMachine());
		RandomExt.Init(1234);
		List<LootDefine.LootID> second = new List<LootDefine.LootID>(control.GatchaMachine());
		// One loot per loot box, inactive ones included, from the chapter's loot; replayed exactly.
		Assert.Equal(3, first.Count);
		Assert.All(first, id => Assert.Contains(id, control.m_availableLoot));
		Assert.Equal(first, second);
		Assert.Equal(first[1], control.GetLootForLootBoxWithIndex(1));
		Assert.Equal(LootDefine.LootID.EEmpty, control.GetLootForLootBoxWithIndex(3));
		Assert.Equal(1234, RandomExt.Seed);

		// Seeds differ in at least one of a few draws.
		bool differs = false;
		for (int seed = 1; seed < 6 && !differs; seed++)
		{
			RandomExt.Init(seed);
			differs = !control.GatchaMachine().SequenceEqual(first);
		}
		Assert.True(differs);
	}

	[Fact]
	public void CommandLineGivesTheSmokeTestNameAndSessionIds()
	{
		// The player started with the options: the game downloads the named smoke test from its base.
		string player = Path.Combine(AppContext.BaseDirectory, "Player.dll");
		string commands = Path.Combine(Path.GetTempPath(), "duck-tests", Guid.NewGuid().ToString("N") + ".txt");
		Directory.CreateDirectory(Path.GetDirectoryName(commands));
		File.WriteAllText(commands, "run 30\nquit\n");
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
		foreach (string arg in new[] { player, commands, "-smoketest=core_probe", "-url=http://127.0.0.1:1/?idplayers=2&idgames=3" })
		{
			start.ArgumentList.Add(arg);
		}
		start.Environment["DUCK_SERVER_URL"] = Game.ServerUrl;
		start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.ChangeExtension(commands, null);
		using (Process process = Process.Start(start))
		{
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			Assert.Contains("Downloading smoketest...", output);
			Assert.Contains(Game.ServerUrl + "smoketests/core_probe", output);
		}

		// In this process there are no such options.
		CommandLineOptions none = CommandLineOptions.Parse();
		Assert.Equal(string.Empty, none.SmokeTestName);
		Assert.Equal(0, none.m_idplayers);
		Assert.Equal(0, none.m_idgames);
	}

	[Fact]
	public void ChapterTierAndLootNamesFollowTheMachineLanguage()
	{
		string lang = Environment.GetEnvironmentVariable("LANG");
		try
		{
			Game.Boot();
			string[] expected = { "第1章", "第3关", "绅士帽子", "Chapter 1", "Tier 3", "Gentleman Hat", "Chapter 1", "Tier 3", "Gentleman Hat" };
			string[] locales = { "zh_CN.UTF-8", "en_US.UTF-8", "fr_FR.UTF-8" };
			for (int i = 0; i < locales.Length; i++)
			{
				Environment.SetEnvironmentVariable("LANG", locales[i]);
				Singleton<ApplicationManager>.Destroy();
				Singleton<ApplicationManager>.Create();
				EntityDefine data = Singleton<EntityDefine>.Instance;
				Assert.Equal(expected[i * 3], data.GetChapterByIndex(0).ChapterName);
				Assert.Equal(expected[i * 3 + 1], data.GetTierNameFromNumber(3));
				Assert.Equal(expected[i * 3 + 2], data.GetLootByID(LootDefine.LootID.EGentlemanHat).Name);
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("LANG", lang);
			Singleton<ApplicationManager>.Destroy();
		}
	}
}
