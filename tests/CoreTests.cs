using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pinball;
using UnityEngine;
using Xunit;

// The core jobs (issues 2-4) through the game's own classes: singletons, AsyncMgr, state machines,
// the object cache, seeded loot, localization and menu buttons.
public class CoreTests
{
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
		// Once destroyed, the next use makes a fresh one.
		UnityEngine.Object.Destroy(made.gameObject);
		Game.Frames(1);
		Assert.NotSame(made, AsyncMgr.Instance);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(AsyncMgr)));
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
		Assert.True(!first.isDone && first.progress == 0f && sem.Counter == 1);

		Game.Frames(40);
		Assert.True(first.isDone && first.progress == 1f);
		// OnFinish once, with the count already released; then the waiting routine ran to its end.
		Assert.True(finished == 1 && counterSeen == 0);
		Assert.Equal(new[] { "first start", "first end", "second start", "second end" }, log);
		Game.Frames(2);
		Assert.Equal(0, sem.Counter);
		Assert.Empty(AsyncMgr.Instance.GetAsyncWork());
		Assert.Equal(1, finished);
	}

	// A routine that waits a frame, then on a nested routine.
	static IEnumerator Steps(List<string> log, string name, float wait)
	{
		log.Add(name + " start");
		yield return null;
		yield return Wait(wait);
		log.Add(name + " end");
	}

	static IEnumerator Wait(float seconds) { yield return new WaitForSeconds(seconds); }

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
		Assert.True(!menu.m_manageButton.gameObject.activeSelf && menu.m_manageCancelButton.IsSelected);
		Assert.Same(menu.m_manageCancelButton, menu.m_currentFocusButton);

		// Up from cancel moves the selection along the button's link; Ok on cancel leaves delete mode.
		UIButtonController up = menu.m_manageCancelButton.ProcessButtonEvent("Up");
		Assert.Same(menu.m_deleteButtons[2], up);
		Assert.True(up.IsSelected && !menu.m_manageCancelButton.IsSelected);
		menu.m_manageCancelButton.ProcessButtonEvent("Ok");
		Game.Frames(1);
		Assert.All(menu.m_deleteButtons, b => Assert.False(b.gameObject.activeSelf));
		Assert.True(menu.m_manageButton.gameObject.activeSelf && !menu.m_manageCancelButton.gameObject.activeSelf);
	}

	[Fact]
	public void MenuStackSpawnsEachMenuFreshAndDespawnsTheOneLeft()
	{
		Game.Boot();
		UIMenuBase splash = UIMenuController.Instance.GetCurrentMenu();
		// Back with the one menu on the stack: there is none below it, so it stays.
		UIMenuController.Instance.GetBack(new EventArguments());
		Assert.True(splash == UIMenuController.Instance.GetCurrentMenu() && splash.gameObject.activeSelf);
		UIMenuController.Instance.SwitchMenu("save_game", new EventArguments());
		UIMenuBase saveGame = Assert.IsType<UIMenuMain>(UIMenuController.Instance.GetCurrentMenu());
		Game.Frames(1);
		// The menu left is gone by the end of the frame; the new one is in place at the origin.
		Assert.True(splash == null);
		Assert.True(saveGame.gameObject.activeInHierarchy && saveGame.m_menuName == "save_game");
		Assert.Equal(Vector3.zero, saveGame.transform.position);

		UIMenuController.Instance.SwitchMenu("trophy_room", new EventArguments());
		Game.Frames(1);
		UIMenuBase trophyRoom = Assert.IsType<UIMenuTrophyRoom>(UIMenuController.Instance.GetCurrentMenu());
		Assert.True(saveGame == null);
		Assert.Equal(3, UIMenuStack.Instance.GetMenuCount());

		// Back: the stack spawns the save slots again, a new instance, and the trophy room goes.
		UIMenuController.Instance.GetBack(new EventArguments());
		Game.Frames(1);
		Assert.IsType<UIMenuMain>(UIMenuController.Instance.GetCurrentMenu());
		Assert.True(trophyRoom == null);
		Assert.Equal(2, UIMenuStack.Instance.GetMenuCount());
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(UIMenuBase)));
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
		// The level's game controller takes the chapter and starts the profile (its flow not started).
		GameObject host = new GameObject("game_controller");
		host.SetActive(false);
		host.AddComponent<TierController>();
		GameController game = host.AddComponent<GameController>();
		game.m_tiers = tiers;
		game.enabled = false;
		host.SetActive(true);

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
