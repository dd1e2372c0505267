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

	static PinballGameObject Piece(string name, bool up = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = s_tier.transform;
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
		PinballGameObject target = Piece("target"), back = Piece("back"), exit = Piece("exit");
		GameObject duck = new GameObject("duck");
		duck.tag = "Duck";
		duck.AddComponent<SphereCollider>();
		GameObject stranger = new GameObject("stone");
		stranger.AddComponent<SphereCollider>();
		foreach (PinballGameObject piece in new[] { target, back, exit })
		{
			GameObject body = new GameObject("body");
			body.AddComponent<BoxCollider>();
			body.transform.parent = piece.transform;
			Trigger trigger = piece.gameObject.AddComponent<Trigger>();
			trigger.m_minContactTime = 0.5f;
			trigger.m_facingSideOnly = piece == back;
			trigger.m_type = piece == exit ? Trigger.triggerType.EXIT : Trigger.triggerType.ENTRY;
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

		// An exit trigger trips once the duck has stayed out for the contact time, not when it
		// comes back in before that.
		GameObject exitBody = exit.transform.Find("body").gameObject;
		Hold(duck, exitBody, 5);
		Game.Frames(25);
		Hold(duck, exitBody, 40);
		Assert.True(exit.IsUp);
		Game.Frames(60);
		Assert.True(exit.IsDown && exit.IsTripped());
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
