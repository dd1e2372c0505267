/*
 * Walks the front end as a player would, from the splash through the save slots, chapter
 * selection, profile deletion, the legal pages and the trophy room, checking the text dump from
 * Start.Screen and the profiles.xml the game writes. Most tests boot into a fresh data folder; the
 * save slot and profile tests boot again into the same folder to read back what the first boot
 * saved.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Jobs 1-12: the menus, walked as the player walks them.
public class MenuTests
{
	static SaveLoadManager Saves { get { return Singleton<SaveLoadManager>.Instance; } }

	[Fact]
	public void SplashRunsTitleThenDeferedInitThenSaveSlots()
	{
		Game.Boot();
		// Before the title animations end, the splash is still on screen.
		Assert.Contains("UISplashScreen", Start.Screen());
		Game.ToSaveSlots();
		string screen = Start.Screen();
		Assert.Contains("UIMenuMain", screen);
		Assert.DoesNotContain("UISplashScreen", screen);
		// The log is joined so one search covers each message.
		Assert.Contains("HTTP -- Initialized", string.Join("\n", OnscreenConsole.LogMessages.ToArray()));
	}

	[Fact]
	public void SaveSlotsShowThreeFreshProfilesOrTheSavedOnes()
	{
		string data = Game.Boot();
		Game.ToSaveSlots();
		// Each fresh profile shows a "---" label; splitting on it gives one more piece than there
		// are labels, so three means three fresh slots.
		Assert.Equal(3, Start.Screen().Split("label: ---").Length - 1);

		// Profiles are 0-based: profile 1 is the second slot, shown as btn_profile_2_widget.
		Saves.GetPlayerProfile(1).m_playerExperience.Level = 7;
		Saves.Save();
		// Booting into the same folder loads the profiles saved above.
		Game.Boot(data);
		Game.ToSaveSlots();
		Assert.Contains("btn_profile_2_widget/completed_num label: 7", Start.Screen());
	}

	[Fact]
	public void ChoosingAProfileOpensChapterSelectionWithItsProgress()
	{
		Game.Boot();
		Game.ToSaveSlots();
		// Down then Action picks the second slot, profile 1.
		Game.Press("Down");
		Game.Press("Action");
		Game.Frames(30);
		Assert.Same(Saves.GetPlayerProfile(1), Saves.CurrentProfile);
		string screen = Start.Screen();
		Assert.Contains("UIMenuChapterSelection", screen);
		Assert.Contains("chapter_name label: Chapter 1", screen);
		Assert.Contains("high_score_num label: 0", screen);
		Assert.Contains("sprite: icon_gentleman_hat", screen);
		// Five multiplier labels at 1x on a fresh profile.
		Assert.Equal(5, screen.Split("multiplier label: 1x").Length - 1);
	}

	[Fact]
	public void DeletingAProfileAsksFirstAndYesRewritesTheSave()
	{
		string data = Game.Boot();
		Game.ToSaveSlots();
		Saves.GetPlayerProfile(2).m_playerExperience.Level = 4;
		Saves.Save();
		Game.Click("save_game/btn_manage");
		// Profile 2 is the third slot, so its delete button is btn_delete_3.
		Game.Click("save_game/btn_delete_3");
		Assert.Contains("UIDialogConfirm", Start.Screen());
		Game.Click("confirm_delete/btn_no");
		// No leaves the saved level untouched.
		Assert.Contains("<Level>4</Level>", Game.ProfilesXml(data));

		Game.Click("save_game/btn_manage");
		Game.Click("save_game/btn_delete_3");
		Game.Click("confirm_delete/btn_yes");
		Assert.DoesNotContain("<Level>4</Level>", Game.ProfilesXml(data));

		// Back after that Yes answers as No does.
		Saves.GetPlayerProfile(2).m_playerExperience.Level = 4;
		Saves.Save();
		Game.Click("save_game/btn_manage");
		Game.Click("save_game/btn_delete_3");
		Game.Press("Back");
		Game.Frames(30);
		Assert.Contains("<Level>4</Level>", Game.ProfilesXml(data));
	}

	[Fact]
	public void BackOnTheSaveSlotsQuits()
	{
		Game.Boot();
		Game.ToSaveSlots();
		Game.Press("Back");
		// Back on the first menu asks the engine to quit.
		Assert.True(EngineLoop.QuitRequested);
	}

	[Fact]
	public void LegalPagesArePagedInTheCurrentLanguage()
	{
		Game.Boot();
		Game.ToSaveSlots();
		Game.Click("save_game/btn_about");
		Game.Click("legal/anchor/btn_3_tos");
		Game.Frames(60);
		string first = Start.Screen();
		Assert.Contains("UIDialogTextReader", first);
		Game.Press("Action");
		Game.Frames(10);
		// Action turns the page, so the screen text changes.
		Assert.NotEqual(first, Start.Screen());

		Localization.instance.currentLanguage = "simplifiedchinese";
		Game.Boot();
		// The language is set again after Boot as well as before it.
		Localization.instance.currentLanguage = "simplifiedchinese";
		Game.ToSaveSlots();
		Game.Click("save_game/btn_about");
		Game.Click("legal/anchor/btn_3_tos");
		Game.Frames(60);
		string tos = File.ReadAllText(Path.Combine(Resources.RootPath, "legal", "simplifiedchinese_tos.txt"));
		// The text before the file's first <p> is the first page shown.
		Assert.Contains(tos.Split("<p>")[0].Trim(), Start.Screen());
	}

	[Fact]
	public void ShareDataYesTogglesTheFlagAndSavesIt()
	{
		string data = Game.Boot();
		Game.ToSaveSlots();
		bool before = Saves.OKToTransmitTelemetry;
		Game.Click("save_game/btn_about");
		Game.Click("legal/anchor/btn_6_sharing");
		Game.Frames(60);
		Game.Click("share_data/btn_yes");
		// Yes flips the flag from whatever it was, so the test works from either starting value.
		Assert.Equal(!before, Saves.OKToTransmitTelemetry);
		// The bool is saved in lowercase, as the lowered string matches.
		Assert.Contains("<m_okToTransmitTelemetry>" + (!before).ToString().ToLower(), Game.ProfilesXml(data));
	}

	[Fact]
	public void StartingAnUnlockedChapterSavesAndLoadsItsLevel()
	{
		string data = Game.Boot();
		Game.ToSaveSlots();
		Game.Press("Action");
		Game.Frames(30);
		// The second Action starts chapter 1, the one unlocked on a fresh profile.
		Game.Press("Action");
		Game.Frames(120);
		Assert.Equal("level_1_1", Application.loadedLevelName);
		// Chapter ID 0 is saved as the current chapter before its level loads.
		Assert.Contains("<m_currentChapterID>0", Game.ProfilesXml(data));
	}

	[Fact]
	public void ALockedChapterShowsTheLockedDialogAndStaysInTheMenu()
	{
		Game.Boot();
		Game.ToSaveSlots();
		Game.Press("Action");
		Game.Frames(30);
		Game.Click("chapter_selection(Clone)/node_2");
		// UIDialogController is removed first, so only an open dialog matches "UIDialog".
		Assert.Contains("UIDialog", Start.Screen().Replace("UIDialogController", ""));
		Game.Frames(60);
		// After sixty frames no level has been loaded.
		Assert.Equal("menu", Application.loadedLevelName);
	}

	[Fact]
	public void TrophyRoomOpensOnFocusAndPagesBackToChapterSelection()
	{
		Game.Boot();
		Game.ToSaveSlots();
		Game.Press("Action");
		Game.Frames(30);
		// Moving focus down onto the trophy room opens it without Action.
		Game.Press("Down");
		Game.Frames(30);
		Assert.Contains("UIMenuTrophyRoom", Start.Screen());
		Game.Press("Back");
		Game.Frames(30);
		Assert.Contains("UIMenuChapterSelection", Start.Screen());
	}

	[Fact]
	public void AProfileComesBackFromTheSaveWithChaptersLootAndEntitlements()
	{
		string data = Game.Boot();
		Saves.IsEnabled = true;
		// Loads the profiles before they are changed and saved.
		Saves.LoadOnce();
		PlayerProfile profile = Saves.CurrentProfile;
		profile.CurrentLevelProgress.GetChapterProgressByID(1).IsLocked = false;
		profile.CurrentLevelProgress.GetChapterProgressByID(1).LastScore = 120;
		profile.CurrentLevelProgress.GetChapterProgressByID(1).Loots = new System.Collections.Generic.List<LootDefine.LootID> { LootDefine.LootID.EGentlemanHat };
		profile.PlayerEntitlements.AddTierEntitlement("tier_2");
		Saves.Save();

		// Dropping the singleton makes the next Load read the file rather than what is in memory.
		Singleton<SaveLoadManager>.Destroy();
		Saves.IsEnabled = true;
		Saves.Load();
		PlayerChapterProgress chapter = Saves.CurrentProfile.CurrentLevelProgress.GetChapterProgressByID(1);
		Assert.False(chapter.IsLocked);
		// The LastScore written above comes back as the chapter's ScoreRecord.
		Assert.Equal(120, chapter.ScoreRecord);
		Assert.Equal(LootDefine.LootID.EGentlemanHat, chapter.Loots[0]);
		Assert.True(Saves.CurrentProfile.PlayerEntitlements.GetEntitlementForTier("tier_2"));

		// Changing that one value in the saved XML makes the next load bring the second chapter
		// back locked.
		File.WriteAllText(Path.Combine(data, "profiles.xml"), Game.ProfilesXml(data).Replace(">1003<", ">1002<"));
		Singleton<SaveLoadManager>.Destroy();
		Saves.IsEnabled = true;
		Saves.Load();
		Assert.True(Saves.CurrentProfile.CurrentLevelProgress.GetChapterProgressByID(1).IsLocked);
	}
}
