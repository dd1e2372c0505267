/*
 * Plays chapters end to end with the input, clicks and waits a player would produce, then checks
 * the HUD text, the dialog on top, the profile in memory and the profiles.xml written to the data
 * folder. Enter boots into a fresh folder, goes from the save slots to chapter selection, edits
 * the current profile and waits for the level and its loot seeder; Begin gets past the seeder;
 * Answer, Until and Launch drive the rest. The three static properties look the singletons up on
 * each use, so they follow the instances each boot or level load makes.
 */
using System;
using System.Collections.Generic;
using Pinball;
using UnityEngine;
using Xunit;

// Jobs 13-16 and 21-25: a chapter from the menu to its end, walked as the player walks it.
public class LevelTests
{
	static SaveLoadManager Saves { get { return Singleton<SaveLoadManager>.Instance; } }
	static PlayerProfile Profile { get { return Saves.CurrentProfile; } }
	static GameController Control { get { return MonoSingleton<GameController>.Instance; } }

	// Boots, picks the first save slot, lets `setup` change its profile (the chapter before is
	// unlocked), then picks chapter `chapter` on chapter selection and waits for its level.
	internal static string Enter(int chapter, Action<PlayerProfile> setup = null)
	{
		string data = Game.Boot();
		Game.ToSaveSlots();
		Game.Press("Action");
		Game.Frames(30);
		if (chapter > 1)
		{
			// Chapter IDs are 0-based, so chapter - 2 is the ID of the chapter before: 1 for
			// chapter 3; chapter 1 has none before it.
			Profile.UnlockChapter(chapter - 2);
		}
		if (setup != null)
		{
			// Runs after the slot is chosen and before the chapter is clicked, so the level reads
			// the changed profile.
			setup(Profile);
		}
		Game.Click("chapter_selection(Clone)/node_" + chapter);
		// Waits first for the chapter's level with its game controller, then for the loot seeder
		// on top.
		Until(() => Application.loadedLevelName == "level_1_" + chapter && Game.Find("game_controller") != null);
		Until(() => Dialog() == "loot_seeder");
		return data;
	}

	internal static void Until(Func<bool> done, int frames = 4000)
	{
		// Stops as soon as done holds, otherwise after frames single frames.
		for (int i = 0; i < frames && !done(); i++)
		{
			Game.Frames(1);
		}
		// Checks once more, so running out of frames fails the test instead of returning quietly.
		Assert.True(done());
	}

	// The dialog on top, by prefab name, or null.
	static string Dialog()
	{
		Transform dialogs = Game.Find("dialog_controller").transform;
		// Dialogs are children of dialog_controller and the last child is on top; "(Clone)" is
		// stripped so the name matches the prefab paths Answer clicks.
		return dialogs.childCount == 0 ? null : dialogs.GetChild(dialogs.childCount - 1).name.Replace("(Clone)", "");
	}

	// Waits for the dialog, lets its opening run, and presses `button` (as a click).
	internal static void Answer(string dialog, string button)
	{
		Until(() => Dialog() == dialog);
		// Two hundred frames let the dialog's opening finish before its button is clicked.
		Game.Frames(200);
		Game.Click(dialog + "/anchor/" + button);
	}

	// A label the HUD shows, or null.
	static string Hud(string path)
	{
		// Screen lines have the form "hud/<path> label: <text>"; the trailing space in the prefix
		// keeps a longer path from matching.
		string line = Array.Find(Start.Screen().Split('\n'), l => l.StartsWith("hud/" + path + " label: "));
		// Eight is the length of " label: ": "hud/bonus_timer_panel/timer label: 0:30" gives
		// "0:30"; a trailing carriage return is dropped.
		return line == null ? null : line.Substring(line.IndexOf(" label: ") + 8).TrimEnd('\r');
	}

	// Past the loot seeder with the loot the profile holds (seeded if it has none).
	internal static void Begin()
	{
		// All EEmpty means the chapter holds no loot yet, so it is spun first; an empty list also
		// counts as holding none.
		if (Control.ChapterController.ActualLoots.TrueForAll(id => id == LootDefine.LootID.EEmpty))
		{
			Answer("loot_seeder", "btn_spin");
		}
		Answer("loot_seeder", "btn_start");
	}

	// Launches a duck: Action, the pitch, then the duck leaves the launch trigger.
	static void Launch()
	{
		Game.Frames(30);
		Game.Press("Action");
		// Sixty frames for the pitch before the duck is taken out of the launcher.
		Game.Frames(60);
		GameObject duck = Control.m_launcher.GetComponentInChildren<Duck>().gameObject;
		// The duck's exit from the launch trigger is sent directly rather than waited for.
		EngineLoop.SendTouch(duck, Game.Find("launcher").transform.Find("launch_trigger").gameObject, "Exit");
		Game.Frames(1);
	}

	static List<LootDefine.LootID> Loot(params LootDefine.LootID[] ids)
	{
		return new List<LootDefine.LootID>(ids);
	}

	[Fact]
	public void ChapterStartShowsTheChapterNameAndHandsInputToTheGame()
	{
		Enter(2);
		Assert.Equal("Chapter 2", Hud("message_panel_right/hint_node/label"));
		// ChapterNumber is 0-based while the HUD shows "Chapter 2".
		Assert.Equal(1, Control.ChapterNumber);
		Begin();
		Assert.Null(Dialog());
		Assert.IsType<InputStateGame>(MonoSingleton<InputStateController>.Instance.GetCurrentState());
	}

	[Fact]
	public void LootSeederGivesATokenSpinSpendsItOnWeightedLootAndStartCloses()
	{
		string data = Enter(1, p => p.m_tokenCount = 0);
		Assert.Equal("loot_seeder", Dialog());
		// A profile entering with no tokens is handed one by the seeder, shown as x1.
		Assert.Equal(1, Profile.m_tokenCount);
		Assert.Contains("label_tokens label: x1", Start.Screen());

		Answer("loot_seeder", "btn_spin");
		Assert.Equal(0, Profile.m_tokenCount);
		List<LootDefine.LootID> drawn = Control.ChapterController.ActualLoots;
		Assert.NotEmpty(drawn);
		Assert.All(drawn, id => Assert.Contains(id, Control.ChapterController.m_availableLoot));
		// The spin's draw is saved to profiles.xml at once.
		Assert.Contains("<LootID>" + drawn[0] + "</LootID>", Game.ProfilesXml(data));

		// The beard and tie weigh 10, the hat 5: over many draws the hat comes up about half as often.
		Dictionary<LootDefine.LootID, int> count = new Dictionary<LootDefine.LootID, int>();
		// A fixed seed makes the 300 draws, and so the ratio below, the same on each run.
		RandomExt.Init(7);
		for (int i = 0; i < 300; i++)
		{
			foreach (LootDefine.LootID id in Control.ChapterController.GatchaMachine())
			{
				count[id] = count.GetValueOrDefault(id) + 1;
			}
		}
		// With weights 5 and 10, twice the hat's count over the tie's is near 1; the range allows
		// 0.7 to 1.3.
		Assert.InRange(count[LootDefine.LootID.EGentlemanHat] * 2.0 / count[LootDefine.LootID.EGentlemanTie], 0.7, 1.3);

		Answer("loot_seeder", "btn_start");
		Assert.Null(Dialog());
		Assert.IsType<InputStateGame>(MonoSingleton<InputStateController>.Instance.GetCurrentState());
	}

	[Fact]
	public void ATierCostsATokenOnceAndWithoutOneThePreviousTierReplays()
	{
		// Free tier_1 costs nothing; tier_2 takes the one token and is owned from then on.
		string data = Enter(1, p => { p.m_tokenCount = 1; p.CurrentLevelProgress.GetChapterProgressByID(0).Loots = Loot(LootDefine.LootID.EGentlemanHat, LootDefine.LootID.EGentlemanTie); });
		// Loot is set above, so Begin skips the spin and the one token is left for tier_2.
		Begin();
		Answer("tutorial", "btn_continue");
		Until(() => Hud("message_panel_right/hint_node/label") == "Tier 2");
		Assert.Equal(0, Profile.m_tokenCount);
		Assert.True(Profile.PlayerEntitlements.GetEntitlementForTier("tier_2"));
		Assert.Contains("<string>tier_2</string>", Game.ProfilesXml(data));

		// Owned: no token taken the next time (the loot seeder gives one to a profile with none).
		Enter(1, p => { p.m_tokenCount = 0; p.PlayerEntitlements.AddTierEntitlement("tier_2"); p.CurrentLevelProgress.GetChapterProgressByID(0).Loots = Loot(LootDefine.LootID.EGentlemanHat, LootDefine.LootID.EGentlemanTie); });
		Begin();
		Answer("tutorial", "btn_continue");
		Until(() => Control.TierNumber == 2);
		// The token the seeder gave is still there because tier_2 was already owned.
		Assert.Equal(1, Profile.m_tokenCount);

		// Neither: TOKEN_NEEDED, then tier_1 again.
		Enter(1, p => { p.m_tokenCount = 1; });
		Begin();
		Answer("tutorial", "btn_continue");
		Answer("token_needed", "btn_continue");
		Until(() => Hud("message_panel_right/hint_node/label") == "Tier 1");
		// TierNumber is 0-based: 0 is tier_1, replayed.
		Assert.Equal(0, Control.TierNumber);
		Assert.False(Profile.PlayerEntitlements.GetEntitlementForTier("tier_2"));
	}

	[Fact]
	public void TierStartShowsItsNameTutorialsAndTheTimerOfATimedTier()
	{
		Enter(1, p => p.PlayerEntitlements.AddTierEntitlement("tier_2"));
		Begin();
		Until(() => Hud("message_panel_right/hint_node/label") == "Tier 1");
		Until(() => Dialog() == "tutorial");
		// The first tier is not timed, so it shows no timer.
		Assert.Null(Hud("bonus_timer_panel/timer"));
		// Back closes the tutorial without a click.
		Game.Press("Back");
		Assert.Null(Dialog());
		Until(() => Control.TierNumber == 2);
		Game.Frames(2);
		// TierNumber 2 is the third tier, named "Tier 3", whose timer starts at 0:30.
		Assert.Equal("Tier 3", Hud("message_panel_right/hint_node/label"));
		Until(() => Hud("bonus_timer_panel/timer") == "0:30");
	}

	[Fact]
	public void TierEndPaysTheDuckReturnBonusIntoXpThenTheNextTierStarts()
	{
		Enter(1, p => p.PlayerEntitlements.AddTierEntitlement("tier_2"));
		Begin();
		Answer("tutorial", "btn_continue");
		Until(() => Control.IsDuckReturnPhase);
		int xp = Profile.PlayerExperience.LevelScore;
		// A duck caught while the ducks return scores into the duck bonus panel.
		MonoSingleton<UIFlyingNodeController>.Instance.AddDuckBonus(120, Control.m_catcher.transform, UIFlyingNode.Type.BUBBLE);
		Until(() => Control.TierNumber == 1);
		// The tier's end adds exactly the 120 bonus to the level score.
		Assert.Equal(xp + 120, Profile.PlayerExperience.LevelScore);
	}

	[Fact]
	public void TimedTierEndsOnItsTimerAndTheChapterEndUnlocksTheNextAndOffersThePurchase()
	{
		string data = Enter(1, p => p.PlayerEntitlements.AddTierEntitlement("tier_2"));
		Begin();
		Answer("tutorial", "btn_continue");
		// Waits for the timed third tier with one duck loaded, so Launch has a duck to take.
		Until(() => Control.TierNumber == 2 && Control.m_launcher.GetDuckCount() == 1);
		Launch();
		Assert.True(Control.TierTimerIsRunning);
		Control.AddToScore(340);
		// The limit is 30 * 60 + 1200 = 3000 frames, since the tier ends only on its timer.
		Until(() => Dialog() == "end_of_chapter", 30 * 60 + 1200);
		Assert.Equal(340, Profile.CurrentChapter.LastScore);
		// Chapter ID 1, the second chapter, is unlocked by finishing the first.
		Assert.False(Profile.CurrentLevelProgress.GetChapterProgressByID(1).IsLocked);

		// Unpaid: the purchase offer, then the score count; Back leaves the offer unpaid.
		Answer("end_of_chapter", "btn_next_chapter");
		Until(() => Dialog() == "purchase");
		Game.Frames(30);
		Game.Press("Back");
		Answer("token_awarder", "btn_continue");
		Until(() => Application.loadedLevelName == "level_1_2");
		Assert.Equal(0, Saves.PurchaseAcceptanceCount);
		string xml = Game.ProfilesXml(data);
		Assert.Contains("<LastScore>340</LastScore>", xml);
		// The saved second chapter is unlocked with no score record yet.
		Assert.Matches(@"<ChapterID>1</ChapterID>\s*<ScoreRecord>0</ScoreRecord>\s*<IsLocked>false", xml);
	}

	[Fact]
	public void ChapterEndSkipsThePurchaseWhenPaidAndTheLastChapterReturnsToTheMenu()
	{
		// One accepted purchase is set before the level starts, so the offer should be skipped.
		Enter(2, p => Saves.PurchaseAcceptanceCount = 1);
		Begin();
		Answer("end_of_chapter", "btn_next_chapter");
		// Waiting for either outcome lets an unwanted purchase dialog end the wait and fail the
		// check below.
		Until(() => Dialog() == "purchase" || Application.loadedLevelName == "level_1_3");
		Assert.Equal("level_1_3", Application.loadedLevelName);

		// The fourth chapter ends with end_of_level, and after the purchase and the score count it
		// goes back to the menu.
		Enter(4);
		Begin();
		Answer("end_of_level", "btn_continue");
		Answer("purchase", "btn_buy");
		Assert.Equal(1, Saves.PurchaseAcceptanceCount);
		Answer("token_awarder", "btn_continue");
		Until(() => Application.loadedLevelName == "menu");
	}

	[Fact]
	public void BackPausesTimeAndThePauseDialogContinuesRestartsOrReturnsToTheMenu()
	{
		string data = Enter(2);
		Begin();
		Game.Press("Back");
		Assert.Equal("pause", Dialog());
		Assert.Equal(0f, Time.timeScale);
		float time = Time.time;
		Game.Frames(60);
		// With timeScale at 0, sixty frames leave Time.time unchanged.
		Assert.Equal(time, Time.time);
		Answer("pause", "btn_continue");
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Dialog());

		Game.Press("Back");
		Answer("pause", "btn_restart_chapter");
		Until(() => Dialog() == "loot_seeder");
		Assert.Equal("Chapter 2", Hud("message_panel_right/hint_node/label"));

		Answer("loot_seeder", "btn_start");
		Game.Press("Back");
		// Changed while paused, so the save made on the way to the menu is what carries 7.
		Profile.m_tokenCount = 7;
		Answer("pause", "btn_main_menu");
		Until(() => Application.loadedLevelName == "menu");
		Game.Frames(60);
		Assert.Contains("UIMenuChapterSelection", Start.Screen());
		Assert.Contains("<m_tokenCount>7</m_tokenCount>", Game.ProfilesXml(data));
	}

	[Fact]
	public void DebugEndTierSkipsATimedTierAndHoldingLeftAndRightRestarts()
	{
		Enter(1, p => p.PlayerEntitlements.AddTierEntitlement("tier_2"));
		Begin();
		Answer("tutorial", "btn_continue");
		Until(() => Control.TierNumber == 2 && Control.m_launcher.GetDuckCount() == 1);
		// The debug GUI button ends the timed tier without waiting for its timer.
		EngineLoop.ClickGui("End Tier");
		Until(() => Dialog() == "end_of_chapter", 600);

		Enter(2);
		Begin();
		GameController first = Control;
		Input.SetButton("Left", true);
		Input.SetButton("Right", true);
		// Both buttons are held together for 90 frames to trigger the restart.
		Game.Frames(90);
		Input.SetButton("Left", false);
		Input.SetButton("Right", false);
		// The restart is detected as a game controller other than the one kept before it.
		Until(() => Game.Find("game_controller") != null && Game.Find("game_controller").GetComponent<GameController>() != first);
		Assert.Equal("level_1_2", Application.loadedLevelName);
		Until(() => Dialog() == "loot_seeder");
	}

	[Fact]
	public void TokenAwarderCountsUpTheScoreAndDecliningThePurchaseGoesToTheMenu()
	{
		Enter(2);
		Begin();
		Control.AddToScore(250);
		Answer("end_of_chapter", "btn_next_chapter");
		// Declining the purchase goes straight to the menu, with no purchase counted.
		Answer("purchase", "btn_main_menu");
		Until(() => Application.loadedLevelName == "menu");
		Assert.Equal(0, Saves.PurchaseAcceptanceCount);

		// A second run in its own fresh data folder, this time buying.
		string data = Enter(2);
		Begin();
		Control.AddToScore(250);
		Answer("end_of_chapter", "btn_next_chapter");
		Answer("purchase", "btn_buy");
		Until(() => Dialog() == "token_awarder");
		// The awarder counts up to the score over these frames before the label is checked.
		Game.Frames(240);
		Assert.Contains("label_score label: 250", Start.Screen());
		Game.Press("Action");
		Until(() => Application.loadedLevelName == "level_1_3");
		Assert.Contains("<m_purchaseAcceptanceCount>1<", Game.ProfilesXml(data));
	}
}
