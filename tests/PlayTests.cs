using System;
using System.Collections.Generic;
using System.Reflection;
using Pinball;
using UnityEngine;
using Xunit;

// Jobs 17-20, 27, 29-32 and 34-36: playing a tier, entered from the start as the player enters it (HUD messages, job 33, are
// in LevelTests: the chapter and tier names).
// Physics contacts are reported as the start's touch/leave commands report them.
public class PlayTests
{
	static GameController Gc { get { return MonoSingleton<GameController>.Instance; } }
	static SaveLoadManager Saves { get { return Singleton<SaveLoadManager>.Instance; } }
	static UIHudController Hud { get { return MonoSingleton<UIHudController>.Instance; } }
	static readonly LootDefine.LootID[] k_threeGentleman = { LootDefine.LootID.EGentlemanBeard, LootDefine.LootID.EGentlemanGlasses, LootDefine.LootID.EGentlemanTie };

	static string State(object owner, string field = "m_stateMachine")
	{
		object machine = owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		Delegate state = (Delegate)machine.GetType().GetProperty("CurrentState").GetValue(machine);
		return state == null ? "" : state.Method.Name;
	}

	static GameObject Find(string name) { return Game.Find(name); }

	static void Until(Func<bool> done, int most = 4000)
	{
		for (int i = 0; i < most && !done(); i++)
		{
			Game.Frames(1);
		}
	}

	// A fresh profile (changed by prepare, as a save would hold it), chapter 1, Start on the loot
	// seeder, the tutorial closed; tier_1 (untimed, ends at once) and tier_2 (the starting token)
	// pass, until tier_3 (timed, 30 s) is playing and the launcher holds a duck.
	static string EnterTimedTier(Action<PlayerProfile> prepare = null)
	{
		string data = Game.Boot();
		Game.ToSaveSlots();
		Game.Press("Action");
		Game.Frames(30);
		if (prepare != null)
		{
			prepare(Saves.CurrentProfile);
		}
		Game.Press("Action");
		Until(() => Find("loot_seeder") != null);
		Game.Frames(60);
		Find("loot_seeder").SendMessage("OnStartPressed");
		Until(() => Find("tutorial") != null);
		Game.Press("Action");
		Until(() => Gc.TierNumber == 2 && State(Gc) == "UpdatePlaying" && State(Gc.m_launcher) == "UpdateMoving");
		Game.Frames(60);
		return data;
	}

	// Action launches the duck on the ramp; it flies once it leaves the launch trigger.
	static Duck Launch()
	{
		Duck duck = Gc.m_launcher.GetDucks()[0];
		Game.Press("Action");
		Until(() => State(duck) == "UpdateLaunching", 120);
		EngineLoop.SendTouch(duck.gameObject, Find("launch_trigger"), "Exit");
		Game.Frames(2);
		return duck;
	}

	static void Catch(Duck duck)
	{
		EngineLoop.SendTouch(duck.gameObject, Find("catch_zone"));
		Game.Frames(120);
	}

	static void SetBrace(PlayerProfile profile, params LootDefine.LootID[] loots)
	{
		foreach (BraceList.DuckInfo info in profile.Brace.m_duckList)
		{
			info.Set(new List<LootDefine.LootID>(loots), DuckLevelDefine.LevelID.ELevel0);
		}
	}

	[Fact]
	public void LauncherLaunchesADuckThatFliesAndComesBackByCatcherOrReturn()
	{
		EnterTimedTier();
		Assert.Equal(4, Gc.m_brace.GetDuckCount());
		Duck duck = Gc.m_launcher.GetDucks()[0];
		Assert.Equal("UpdatePreLaunching", State(duck));
		Game.Press("Action");
		Until(() => State(Gc.m_launcher) == "UpdatePitching", 60);
		Assert.Equal("UpdatePitching", State(Gc.m_launcher));
		Until(() => State(Gc.m_launcher) == "UpdateLaunching", 60);
		Assert.Equal("UpdateLaunching", State(duck));
		EngineLoop.SendTouch(duck.gameObject, Find("launch_trigger"), "Exit");
		Game.Frames(2);
		Assert.Equal("UpdateFlying", State(duck));
		Assert.Contains(duck, Gc.m_playfield.GetDucks());
		EngineLoop.SendTouch(duck.gameObject, Find("water"), "Stay");
		Game.Frames(1);
		Assert.Equal("UpdateSwimming", State(duck));

		Catch(duck);
		Assert.Empty(Gc.m_playfield.GetDucks());
		Assert.Contains(duck, Gc.m_brace.GetDucks());
		Game.Frames(120);
		Assert.Contains("xp_panel/xp_totals label: 100/500", Start.Screen());

		Duck second = Launch();
		EngineLoop.SendTouch(second.gameObject, Find("return_zone"));
		Game.Frames(2);
		Assert.Contains(second, Gc.m_brace.GetDucks());
		Assert.Empty(Gc.m_playfield.GetDucks());
	}

	[Fact]
	public void CatchScoreGoesByCatchCountAndPhaseTimesTheLootMultiplier()
	{
		DuckCatchDefine catches = Singleton<EntityDefine>.Instance.m_duckCatchDefine;
		int[] preReturn = { 100, 150, 200, 300, 300, 500, 500 };
		for (int n = 1; n <= preReturn.Length; n++)
		{
			Assert.Equal(preReturn[n - 1], catches.GetDuckCatchInfo(false, n).m_score);
		}
		Assert.Equal(250, catches.GetDuckCatchInfo(true, 1).m_score);
		Assert.Equal(1000, catches.GetDuckCatchInfo(true, 4).m_score);

		// A duck wearing the gentleman glasses (+0.25) earns 1.25 x: 100 then 150 x 1.25 = 187.
		EnterTimedTier(profile => SetBrace(profile, LootDefine.LootID.EGentlemanGlasses));
		Catch(Launch());
		Catch(Launch());
		Game.Frames(180);
		Assert.Contains("xp_totals label: 312/500", Start.Screen());
	}

	[Fact]
	public void ScoreBoardPocketsLargestDigitFirstScoreAndCountABonus()
	{
		EnterTimedTier();
		Duck duck = Launch();
		PinballGameObject board = Piece("score_board");
		TextMesh text = Find("score_text").GetComponent<TextMesh>();
		int xp = Saves.CurrentProfile.PlayerExperience.LevelScore;
		Assert.Equal("___", text.text);
		int score = TouchPockets(duck, descending: true);
		Assert.Equal(score.ToString(), text.text);
		Game.Frames(60);
		Assert.Equal(score, Gc.Score);
		Assert.Equal(1, Gc.BonusCounter);
		Assert.True(board.IsDown && board.IsTripped());
		Assert.Contains("bonus_counter_panel/label label: +1", Start.Screen());
		// The score flew to the XP meter and landed on the profile.
		Game.Frames(30);
		Assert.Equal(xp + score, Saves.CurrentProfile.PlayerExperience.LevelScore);

		// Back up with the rest of the deck (no digit three times): smallest first is out of order,
		// so the board drops disarmed, without a bonus.
		board.GoUp();
		Game.Frames(5);
		Assert.Equal("___", text.text);
		int second = TouchPockets(duck, descending: false);
		Game.Frames(60);
		Assert.True(board.IsDown && !board.IsTripped());
		Assert.Equal(1, Gc.BonusCounter);
		Assert.Equal(score + second, Gc.Score);
		// Hidden and shown again before its fade-out ends, the counter stays.
		Hud.SetBonusCounterActive(false);
		Game.Frames(2);
		Hud.SetBonusCounterActive(true);
		Game.Frames(60);
		Assert.Contains("bonus_counter_panel/label label: +1", Start.Screen());
	}

	// The duck touches the three pockets one at a time in digit order; returns the number they spell.
	static int TouchPockets(Duck duck, bool descending)
	{
		List<ScorePocket> pockets = new List<ScorePocket>(Find("score_board").GetComponentsInChildren<ScorePocket>());
		pockets.Sort((a, b) => descending ? b.Score.CompareTo(a.Score) : a.Score.CompareTo(b.Score));
		int score = 0;
		foreach (ScorePocket pocket in pockets)
		{
			EngineLoop.SendTouch(duck.gameObject, pocket.gameObject);
			Game.Frames(2);
			score = score * 10 + pocket.Score;
		}
		return score;
	}

	[Fact]
	public void ATimedTierCountsDownFromTheFirstLaunchAndEndsAtZero()
	{
		EnterTimedTier();
		Assert.Contains("bonus_timer_panel", Start.Screen());
		// Hidden and shown again before its fade-out ends, the timer stays.
		Hud.SetTimerActive(false);
		Game.Frames(2);
		Hud.SetTimerActive(true);
		Game.Frames(120);
		Assert.Contains("bonus_timer_panel", Start.Screen());
		Assert.Equal(30f, Hud.m_bonusTimerPanel.Timer);
		Launch();
		Game.Frames(60);
		Assert.InRange(Hud.m_bonusTimerPanel.Timer, 28.5f, 29.5f);
		Until(() => State(Gc) != "UpdatePlaying", 1900);
		Assert.Equal(0f, Hud.m_bonusTimerPanel.Timer);
		Until(() => State(Gc) == "UpdateChapterEnd1", 1200);
		Assert.Equal("UpdateChapterEnd1", State(Gc));
	}

	[Fact]
	public void XpFillsTheBarLevelsUpCarriesOverAwardsTokensAndIsSaved()
	{
		string data = EnterTimedTier();
		PlayerProfile profile = Saves.CurrentProfile;
		int tokens = profile.m_tokenCount;
		// 1600 XP from level 1: 500 fills level 1, 1000 level 2, 100 carries over; 1 + 1 tokens.
		Hud.m_xpMeter.AddValue(1600);
		// Over frames: the bar fills level 1 first, and the level goes up only once it has drained.
		Game.Frames(20);
		Assert.True(Hud.m_xpMeter.IsAnimating());
		Assert.Contains("xp_panel/xp_totals label: 500/500", Start.Screen());
		Game.Frames(40);
		Assert.Contains("xp_panel/level_number label: 1", Start.Screen());
		Game.Frames(540);
		Assert.False(Hud.m_xpMeter.IsAnimating());
		Assert.Equal(100f / 1500f, Hud.m_xpMeter.m_barBody.fillAmount, 3);
		Assert.Equal(3, profile.m_playerExperience.Level);
		Assert.Equal(100, profile.m_playerExperience.LevelScore);
		Assert.Equal(tokens + 2, profile.m_tokenCount);
		string screen = Start.Screen();
		Assert.Contains("xp_panel/level_number label: 3", screen);
		Assert.Contains("xp_panel/xp_totals label: 100/1500", screen);
		Assert.Contains("xp_panel/token_count label: x" + (tokens + 2), screen);
		Gc.ReturnToMainMenu();
		Game.Frames(5);
		Assert.Contains("<Level>3</Level>", Game.ProfilesXml(data));
	}

	[Fact]
	public void LootFromTheBoxGoesIntoASlotAndAFullSetChangesSkinAndMultiplier()
	{
		EnterTimedTier(profile =>
		{
			SetBrace(profile, k_threeGentleman);
			profile.CurrentLevelProgress.GetChapterProgressByID(0).Loots = new List<LootDefine.LootID> { LootDefine.LootID.EGentlemanHat, LootDefine.LootID.EGentlemanHat, LootDefine.LootID.EGentlemanHat };
		});
		Duck duck = Launch();
		Assert.Equal(1.25f, duck.Inventory.GetScoreMultiplierFromLoot());
		EngineLoop.SendTouch(duck.gameObject, Find("loot_box_3"));
		Game.Frames(5);
		Assert.Equal(LootSetDefine.SetID.EGentleman, duck.Inventory.GetLootSet());
		string screen = Start.Screen();
		Assert.Contains("message_panel_right/hint_node/label label: Picked up an item!", screen);
		Assert.Contains("loot_info_panel/loot_1/name label: Gentleman Hat", screen);
		Assert.Equal(1.75f, duck.Inventory.GetScoreMultiplierFromLoot());
		Assert.Contains("duck_gentleman_0", Dump(duck.transform));
		Assert.Equal(LootDefine.LootID.EEmpty, Saves.CurrentProfile.CurrentChapter.Loots[2]);
	}

	[Fact]
	public void SetsAreRecognisedByLootIdsAndMultipliersByLevelAndAbilities()
	{
		EntityDefine define = Singleton<EntityDefine>.Instance;
		Func<int[], LootSetDefine.SetID> set = ids => LootSetDefine.GetSetIDFromLootList(new List<LootDefine>(Array.ConvertAll(ids, id => define.GetLootByID((LootDefine.LootID)id))));
		Assert.Equal(LootSetDefine.SetID.EGentleman, set(new[] { 101, 102, 103, 104 }));
		Assert.Equal(LootSetDefine.SetID.EPirate, set(new[] { 504, 503, 502, 501 }));
		Assert.Equal(LootSetDefine.SetID.ENotInSet, set(new[] { 101, 102, 103, 204 }));
		Assert.Equal(LootSetDefine.SetID.ENotInSet, set(new[] { 101, 102, 103 }));

		EnterTimedTier(profile =>
		{
			profile.Brace.m_duckList[0].Set(new List<LootDefine.LootID> { LootDefine.LootID.ERoyalCrown, LootDefine.LootID.ERoyalGem }, DuckLevelDefine.LevelID.ELevel2);
		});
		Duck duck = Gc.m_brace.GetDuckWithID(0) ?? Gc.m_launcher.GetDucks()[0];
		Assert.Equal(3f + 0.5f + 0.25f, duck.Inventory.GetScoreMultiplierFromLoot());
	}

	[Fact]
	public void AFullSetDuckNestingAtTierEndBecomesATrophyShownInTheTrophyRoom()
	{
		string data = EnterTimedTier(profile => SetBrace(profile, LootDefine.LootID.EGentlemanBeard, LootDefine.LootID.EGentlemanGlasses, LootDefine.LootID.EGentlemanHat, LootDefine.LootID.EGentlemanTie));
		Duck duck = Launch();
		EngineLoop.SendTouch(duck.gameObject, Find("water"), "Stay");
		// The nest piece and the untimed tier end are absent: StartNesting and SetDucksToValhalla
		// are called as they would call them.
		duck.StartNesting(Find("post_1").GetComponent<PinballGameObject>());
		Until(() => { EngineLoop.SendTouch(duck.gameObject, Find("water"), "Stay"); return State(duck) == "UpdateNesting1"; }, 10);
		Assert.Equal("UpdateNesting1", State(duck));
		Gc.m_playfield.SetDucksToValhalla();
		Game.Frames(5);
		Assert.Equal(DuckLevelDefine.LevelID.ELevel1, duck.Inventory.GetDuckInfo().m_duckLevelID);
		Assert.Equal(1, Saves.CurrentProfile.PlayerTrophyProgress.GetTrophyCountBySet(LootSetDefine.SetID.EGentleman));
		Gc.ReturnToMainMenu();
		Game.Frames(120);
		Assert.Contains("EGentleman", Game.ProfilesXml(data));
		Game.Frames(300);
		Game.Press("Down");
		Game.Frames(60);
		Assert.Contains("UIMenuTrophyRoom", Start.Screen());
		Assert.Contains("duck_trophy_node(Clone)/set_name label: Gentleman Set", Start.Screen());
	}

	[Fact]
	public void TheHudBraceShowsDuckPhotosAndUpDownRotateIt()
	{
		EnterTimedTier();
		Assert.Equal(4, Start.Screen().Split("ui_brace/duck_node(Clone)/multiplier label: 1x").Length - 1);
		foreach (UIDuckNode node in Find("ui_brace").GetComponentsInChildren<UIDuckNode>())
		{
			Assert.NotNull(node.m_duckPhoto.material);
		}
		List<Duck> before = new List<Duck>(Gc.m_brace.GetDucks());
		Vector3 rest = Find("ui_brace").transform.localPosition;
		Game.Press("Down");
		List<Duck> down = Gc.m_brace.GetDucks();
		Assert.Equal(before[0], down[down.Count - 1]);
		Assert.Equal(before[1], down[0]);
		Game.Press("Up");
		Assert.Equal(before, Gc.m_brace.GetDucks());
		// Up came while the Down slide was still running: the row still slides back to rest.
		Game.Frames(60);
		Assert.Equal(rest, Find("ui_brace").transform.localPosition);
		// Retaken photos leave each duck where it sits in the brace.
		List<Vector3> at = before.ConvertAll(d => d.transform.localPosition);
		before.ForEach(d => d.DuckPhoto.IsDirty = true);
		Game.Press("Down");
		Assert.Equal(at, before.ConvertAll(d => d.transform.localPosition));

		// With every duck launched out of it (a tier that lets all of them on the pond), Down and Up
		// leave the empty brace as it is.
		Gc.GetComponent<TierController>().CurrentTier.m_mostDucksOnThePond = 5;
		for (int i = 0; i < 5 && Gc.m_brace.GetDuckCount() > 0; i++)
		{
			Until(() => Gc.m_launcher.GetDucks().Count == 1, 300);
			Launch();
		}
		Game.Press("Down");
		Game.Press("Up");
		Assert.Equal(0, Gc.m_brace.GetDuckCount());
	}

	[Fact]
	public void MusicIsDuckedUnderTheBonusMusicAndEffectsPlayByName()
	{
		EnterTimedTier();
		AudioSource[] music = Find("game_controller").GetComponentsInChildren<AudioSource>();
		AudioSource main = Array.Find(music, s => s.isPlaying && s.clip.name.Contains("MAIN_THEME_MUSIC"));
		Assert.NotNull(main);
		// A voice clip shorter than the 0.7 s duck-in lowers the music and gives it back in full.
		MonoSingleton<AudioManager>.Instance.m_soundDictionary.GetRecordFromClipType(SoundDictionary.ClipType.VALHALLA).m_clip = new AudioClip { length = 0.5f };
		Gc.DuckMusicForClip(SoundDictionary.ClipType.VALHALLA);
		Game.Frames(10);
		Assert.True(main.volume < 1f);
		Game.Frames(60);
		Assert.Equal(1f, main.volume);
		int effects = MonoSingleton<VfxPlayer>.Instance.transform.childCount;
		Launch();
		Game.Frames(30);
		Assert.Contains(music, s => s.isPlaying && s.clip.name.Contains("BONUS_ROUND_MUSIC"));
		Assert.True(main.volume < 1f);
		Assert.True(MonoSingleton<VfxPlayer>.Instance.transform.childCount > effects);
		// Under a parent, without a local offset, an effect takes the world position given.
		Transform brace = Find("brace").transform;
		MonoSingleton<VfxPlayer>.Instance.Play("launch_duck1", new Vector3(1f, 2f, 3f), Quaternion.identity, brace, false);
		Assert.Equal(new Vector3(1f, 2f, 3f), brace.Find("VFX_launch_duck1").position);
	}

	[Fact]
	public void PinballPiecesInTheTierTripAControllerAndDropAGrouper()
	{
		EnterTimedTier();
		Duck duck = Launch();
		PinballGameObject group = Piece("pickup_group"), pickup1 = Piece("pickup_1"), pickup2 = Piece("pickup_2");
		// The grouper drops, disarmed, once both its pickups have tripped.
		EngineLoop.SendTouch(duck.gameObject, pickup1.gameObject);
		Game.Frames(5);
		Assert.True(group.IsUp);
		EngineLoop.SendTouch(duck.gameObject, pickup2.gameObject);
		Game.Frames(30);
		Assert.True(group.IsDown && !group.IsTripped());

		// The gate's controller, set to act on the second trip, raises the group, drops post_2
		// without tripping it and trips flag_1; the Sequencer drops its piece once the gate trips.
		PinballGameObject gate = Piece("gate"), flag = Piece("flag_1"), post = Piece("post_2");
		Controller control = gate.GetComponent<Controller>();
		control.m_tripCounterForControl = 2;
		control.m_PBGameObjectsSetToUp.Add(group);
		control.m_PBGameObjectsSetToDown.Add(post);
		EngineLoop.SendTouch(duck.gameObject, gate.gameObject);
		Game.Frames(5);
		Assert.True(gate.IsTripped() && Piece("sequenced_target").IsDown);
		Assert.True(flag.IsUp && post.IsUp && group.IsDown);
		gate.GoUp();
		Game.Frames(5);
		EngineLoop.SendTouch(duck.gameObject, gate.gameObject);
		Game.Frames(10);
		Assert.True(flag.IsDown && flag.IsTripped());
		Assert.Equal(1, flag.GetTripCounter());
		Assert.True(post.IsDown && !post.IsTripped());
		Assert.True(group.IsUp && pickup1.IsUp && !pickup1.IsTripped() && pickup2.IsUp && !pickup2.IsTripped());
	}

	static PinballGameObject Piece(string name)
	{
		return Find(name).GetComponent<PinballGameObject>();
	}

	static string Dump(Transform node)
	{
		string text = node.name + "\n";
		foreach (Transform child in node)
		{
			text += Dump(child);
		}
		return text;
	}
}
