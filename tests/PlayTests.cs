using System;
using System.Reflection;
using Pinball;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class PlayTests
{
	readonly ITestOutputHelper m_out;
	public PlayTests(ITestOutputHelper o) { m_out = o; }

	static string State(object machineOwner, string field)
	{
		object sm = machineOwner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(machineOwner);
		Delegate d = (Delegate)sm.GetType().GetProperty("CurrentState").GetValue(sm);
		return d == null ? "null" : d.Method.Name;
	}

	static GameController Gc { get { return MonoSingleton<GameController>.Instance; } }

	// Frames until the condition holds (at most the given count).
	static void Until(Func<bool> done, int most = 4000)
	{
		for (int i = 0; i < most && !done(); i++)
		{
			Game.Frames(1);
		}
	}

	// From the start: a fresh profile, chapter 1, Start on the loot seeder, the tutorial closed,
	// tier_1 and tier_2 pass, until tier_3 (timed, 30 s) is playing.
	static string EnterTimedTier()
	{
		string data = Game.Boot();
		Game.ToSaveSlots();
		Game.Press("Action");
		Game.Frames(30);
		Game.Press("Action");
		Until(() => Find("loot_seeder") != null);
		Game.Frames(60);
		Find("loot_seeder").SendMessage("OnStartPressed");
		Until(() => Find("tutorial") != null);
		Game.Press("Action");
		Until(() => Gc.TierNumber == 2 && State(Gc, "m_stateMachine") == "UpdatePlaying");
		return data;
	}

	[Fact]
	public void Scratch()
	{
		EnterTimedTier();
		GameController gc = Gc;
		for (int i = 0; i < 20; i++)
		{
			m_out.WriteLine(i + " " + State(gc, "m_stateMachine") + " launcher=" + State(gc.m_launcher, "m_stateMachine") + " tier=" + gc.TierNumber + " timer=" + MonoSingleton<UIHudController>.Instance.m_bonusTimerPanel.Timer + " brace=" + gc.m_brace.GetDuckCount() + " pf=" + gc.m_playfield.GetDuckCount());
			if (i == 3) Game.Press("Action");
			if (i == 5) { Duck d = gc.m_launcher.GetDucks()[0]; m_out.WriteLine(d.name + " " + State(d, "m_stateMachine")); EngineLoop.SendTouch(d.gameObject, Find("launch_trigger"), "Exit"); }
			if (i == 7) { Duck d = gc.m_playfield.GetDucks()[0]; m_out.WriteLine(d.name + " " + State(d, "m_stateMachine")); EngineLoop.SendTouch(d.gameObject, Find("catch_zone")); }
			Game.Frames(30);
		}
	}

	static GameObject Find(string n) { return Game.Find(n); }
}
