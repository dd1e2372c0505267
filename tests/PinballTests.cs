using System.Collections.Generic;
using System.Linq;
using Pinball;
using UnityEngine;
using Xunit;

// The table pieces (issue 5), built in code under a tier and set up by the tier's own TierSubController.
public class PinballTests
{
	static GameObject s_tier;

	static void NewTier()
	{
		Game.Boot();
		s_tier = new GameObject("tier", typeof(TierSubController));
	}

	// The tier resets every piece under it (position, state, arming), as at the start of a tier.
	static void InitTier() { s_tier.GetComponent<TierSubController>().Init(); }

	static PinballGameObject Piece(string name, GameObject parent = null, bool up = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = (parent ?? s_tier).transform;
		PinballGameObject piece = go.AddComponent<PinballGameObject>();
		piece.m_defaultPositionIsUp = up;
		return piece;
	}

	static SequenceStep Step(SequenceStep.StepType type, float delay = 0f, PinballGameObject.PinballState state = PinballGameObject.PinballState.DOWN, params PinballGameObject[] pieces)
	{
		SequenceStep step = ScriptableObject.CreateInstance<SequenceStep>();
		step.m_type = type;
		step.m_timeDelay = delay;
		step.m_targetState = state;
		step.m_pbGameObjects.AddRange(pieces);
		return step;
	}

	// The level's controllers around the given tiers: the game controller (its flow not started, as
	// the pieces are driven here), the HUD with its XP meter, and the flying nodes.
	internal static GameController LevelControllers(GameObject tiers)
	{
		GameObject host = new GameObject("game_controller");
		host.SetActive(false);
		host.AddComponent<TierController>();
		GameController game = host.AddComponent<GameController>();
		game.m_tiers = tiers;
		game.enabled = false;
		host.SetActive(true);
		GameObject hud = new GameObject("hud");
		hud.SetActive(false);
		XpMeter(hud);
		hud.AddComponent<UIHudController>();
		hud.SetActive(true);
		VfxPlayer.Instance.m_particleLifePrefabs = new List<VfxPlayer.ParticleLifeRecord> { new VfxPlayer.ParticleLifeRecord {
			m_vfxName = "pick_up_general", m_vfxPrefab = ((GameObject)Resources.Load("vfx/effect")).GetComponent<ParticleLife>() } };
		UIFlyingNodeController.Instance.m_nodeList = new List<UIFlyingNode> {
			((GameObject)Resources.Load("hud/flying_star")).GetComponent<UIFlyingNode>(),
			((GameObject)Resources.Load("hud/flying_bubble")).GetComponent<UIFlyingNode>() };
		return game;
	}

	// The HUD's XP meter with its bar and labels, as the level's HUD holds it.
	internal static UIExperienceMeter XpMeter(GameObject hud)
	{
		GameObject panel = new GameObject("xp_panel");
		panel.SetActive(false);
		panel.transform.parent = hud == null ? null : hud.transform;
		UIExperienceMeter meter = panel.AddComponent<UIExperienceMeter>();
		meter.m_barBody = panel.AddComponent<UISprite>();
		meter.m_barTip = new GameObject("bar_tip").AddComponent<UISprite>();
		meter.m_levelNumberLabel = new GameObject("level_number").AddComponent<UILabel>();
		meter.m_tokenCounterLabel = new GameObject("token_count").AddComponent<UILabel>();
		meter.m_xpTotalsLabel = new GameObject("xp_totals").AddComponent<UILabel>();
		meter.m_worldLoc = panel.transform;
		panel.SetActive(true);
		return meter;
	}

	[Fact]
	public void ControllerRaisesDropsAndTripsItsPiecesOnATrip()
	{
		NewTier();
		PinballGameObject gate = Piece("gate"), door = Piece("door", up: false), wall = Piece("wall"), target = Piece("target");
		Controller control = gate.gameObject.AddComponent<Controller>();
		control.m_controlType = Controller.ControlType.ON_TRIP;
		control.m_PBGameObjectsSetToUp = new List<PinballGameObject> { door };
		control.m_PBGameObjectsSetToDown = new List<PinballGameObject> { wall };
		control.m_PBGameObjectsTrip = new List<PinballGameObject> { target };
		PinballGameObject lever = Piece("lever"), flap = Piece("flap", up: false);
		Controller second = lever.gameObject.AddComponent<Controller>();
		second.m_tripCounterForControl = 2;
		second.m_PBGameObjectsSetToUp = new List<PinballGameObject> { flap };
		second.m_PBGameObjectsSetToDown = second.m_PBGameObjectsTrip = new List<PinballGameObject>();
		InitTier();
		Assert.True(door.IsDown && wall.IsUp && target.IsUp);

		// The gate trips: the door rises, the wall drops without tripping, the target drops tripped.
		Assert.True(gate.GoDown());
		Game.Frames(5);
		Assert.True(gate.IsDown && gate.IsTripped() && door.IsUp);
		Assert.True(wall.IsDown && !wall.IsTripped());
		Assert.True(target.IsDown && target.IsTripped());
		Assert.Equal(1, target.GetTripCounter());

		// A controller set to the second trip waits for it.
		lever.GoDown();
		Game.Frames(5);
		Assert.True(flap.IsDown);
		lever.GoUp();
		Game.Frames(5);
		lever.GoDown();
		Game.Frames(5);
		Assert.True(lever.GetTripCounter() == 2 && flap.IsUp);
	}

	[Fact]
	public void GrouperDropsOnceAllItsPickupsHaveTrippedAndRaisesThemAgain()
	{
		NewTier();
		PinballGameObject group = Piece("group");
		group.gameObject.AddComponent<Grouper>();
		PinballGameObject[] pickups = { Piece("pickup_1", group.gameObject), Piece("pickup_2", group.gameObject) };
		foreach (PinballGameObject pickup in pickups)
		{
			pickup.gameObject.AddComponent<PinballPickupComponent>();
		}
		InitTier();
		Game.Frames(2);

		pickups[0].GoDown();
		Game.Frames(5);
		Assert.True(group.IsUp);
		pickups[1].GoDown();
		Game.Frames(5);
		// The group drops disarmed, so it does not trip.
		Assert.True(group.IsDown && !group.IsTripped());

		group.GoUp();
		Game.Frames(10);
		Assert.True(group.IsUp);
		Assert.All(pickups, p => Assert.True(p.IsUp && !p.IsTripped()));
	}

	[Fact]
	public void ScoreBoardAddsItsScoreToTheGameAndCountsTheBonusForOrderedDigits()
	{
		NewTier();
		GameController game = LevelControllers(new GameObject("tiers"));
		PinballGameObject board = Piece("score_board");
		ScoreBoard scoreBoard = board.gameObject.AddComponent<ScoreBoard>();
		scoreBoard.m_scoreTextMesh = board.gameObject.AddComponent<TextMesh>();
		scoreBoard.m_flyNodeStartPoint = board.gameObject;
		scoreBoard.m_flyNodeType = UIFlyingNode.Type.BUBBLE;
		List<PinballGameObject> pockets = new List<PinballGameObject>();
		for (int i = 1; i <= 3; i++)
		{
			PinballGameObject pocket = Piece("pocket_" + i, board.gameObject);
			pocket.m_downAction = PinballGameObject.DownAction.GO_UP;
			pocket.gameObject.AddComponent<ScorePocket>();
			new GameObject("digit").AddComponent<TextMesh>().transform.parent = pocket.transform;
			pockets.Add(pocket);
		}
		InitTier();
		Game.Frames(2);
		Assert.Equal("___", scoreBoard.m_scoreTextMesh.text);

		// Largest digit first: the ordered number counts a bonus; the board drops and sends its score.
		int first = TripPockets(pockets, descending: true);
		Assert.Equal(first.ToString(), scoreBoard.m_scoreTextMesh.text);
		Game.Frames(5);
		Assert.True(board.IsDown && board.IsTripped() && game.BonusCounter == 1);
		Assert.Equal(first, game.Score);
		// The score flies to the XP meter as a bubble and lands on the profile.
		Game.Frames(70);
		Assert.Equal(first, Singleton<SaveLoadManager>.Instance.GetPlayerProfile(0).PlayerExperience.LevelScore);

		// Back up with new digits; smallest first is out of order unless all digits are equal.
		board.GoUp();
		Game.Frames(5);
		Assert.Equal("___", scoreBoard.m_scoreTextMesh.text);
		int second = TripPockets(pockets, descending: false);
		Game.Frames(5);
		bool ordered = second.ToString().Distinct().Count() == 1;
		Assert.True(game.BonusCounter == (ordered ? 2 : 1) && board.IsTripped() == ordered);
		Assert.Equal(first + second, game.Score);
	}

	// Trips the three pockets one a frame, in digit order; returns the number they spell.
	static int TripPockets(List<PinballGameObject> pockets, bool descending)
	{
		List<PinballGameObject> order = pockets.OrderBy(p => p.GetComponent<ScorePocket>().Score).ToList();
		if (descending)
		{
			order.Reverse();
		}
		int number = 0;
		foreach (PinballGameObject pocket in order)
		{
			Assert.Equal(pocket.GetComponent<ScorePocket>().Score.ToString(), pocket.GetComponentInChildren<TextMesh>().text);
			pocket.GoDown();
			Game.Frames(1);
			number = number * 10 + pocket.GetComponent<ScorePocket>().Score;
		}
		return number;
	}

	[Fact]
	public void TimerAndSequencerStepThroughTheirDelaysOverFrames()
	{
		NewTier();
		PinballGameObject bobber = Piece("bobber"), bomb = Piece("bomb");
		Timer bob = bobber.gameObject.AddComponent<Timer>();
		bob.m_waitUntilTierTimerStarted = false;
		bob.m_delayBeforeGoingDown = 1f;
		bob.m_delayBeforeGoingUp = 0.5f;
		Timer fuse = bomb.gameObject.AddComponent<Timer>();
		fuse.m_waitUntilTierTimerStarted = false;
		fuse.m_delayBeforeTripping = 0.5f;

		PinballGameObject a = Piece("a"), b = Piece("b"), c = Piece("c", up: false);
		Sequencer2 sequencer = Piece("sequencer").gameObject.AddComponent<Sequencer2>();
		sequencer.m_upSteps = new[] {
			Step(SequenceStep.StepType.WAIT_FOR_TIME, 0.5f),
			Step(SequenceStep.StepType.SET_STATES, 0f, PinballGameObject.PinballState.DOWN, a),
			Step(SequenceStep.StepType.WAIT_FOR_TRIPS, 0f, PinballGameObject.PinballState.DOWN, a, b),
			Step(SequenceStep.StepType.SET_STATES, 0f, PinballGameObject.PinballState.UP, c) };
		InitTier();

		Game.Frames(24);    // 0.4 s
		Assert.True(bobber.IsUp && bomb.IsUp && a.IsUp);
		Game.Frames(15);    // 0.65 s: the fuse dropped its piece tripped; the script dropped a
		Assert.True(bomb.IsDown && bomb.IsTripped() && a.IsDown && a.IsTripped() && bobber.IsUp);
		Game.Frames(30);    // 1.15 s: the bobber went down disarmed
		Assert.True(bobber.IsDown && !bobber.IsTripped());
		Game.Frames(42);    // 1.85 s: and came back up
		Assert.True(bobber.IsUp);

		// The script waits for both a and b to trip before raising c.
		Assert.True(c.IsDown);
		b.GoDown();
		Game.Frames(5);
		Assert.True(c.IsUp);
	}

	[Fact]
	public void TriggerTripsItsPieceWhenADuckStaysOnItsChildColliderFromTheFront()
	{
		NewTier();
		PinballGameObject target = Piece("target"), back = Piece("back");
		GameObject duck = new GameObject("duck");
		duck.tag = "Duck";
		duck.AddComponent<SphereCollider>();
		GameObject stranger = new GameObject("stone");
		stranger.AddComponent<SphereCollider>();
		foreach (PinballGameObject piece in new[] { target, back })
		{
			GameObject body = new GameObject("body");
			body.AddComponent<BoxCollider>();
			body.transform.parent = piece.transform;
			Trigger trigger = piece.gameObject.AddComponent<Trigger>();
			trigger.m_minContactTime = 0.5f;
			trigger.m_facingSideOnly = piece == back;
		}
		InitTier();
		duck.transform.position = new Vector3(0f, 0f, -1f);
		Game.Frames(2);
		GameObject targetBody = target.transform.Find("body").gameObject, backBody = back.transform.Find("body").gameObject;

		// A touch shorter than the contact time is not enough, nor is a stone held on it.
		Hold(duck, targetBody, 1);
		Game.Frames(30);
		Hold(stranger, targetBody, 40);
		Assert.True(target.IsUp);
		// A duck held on for the contact time trips the piece; behind a front-only trigger it does not.
		Hold(duck, targetBody, 40);
		Hold(duck, backBody, 40);
		Assert.True(target.IsDown && target.IsTripped() && back.IsUp);
		duck.transform.position = new Vector3(0f, 0f, 1f);
		Hold(duck, backBody, 40);
		Assert.True(back.IsDown && back.IsTripped());
	}

	// What physics reports each frame while the two stay in contact.
	static void Hold(GameObject a, GameObject b, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineLoop.SendTouch(a, b);
			Game.Frames(1);
		}
		Game.Frames(2);
	}
}
