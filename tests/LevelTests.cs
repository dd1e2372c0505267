using System;
using System.Reflection;
using Pinball;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class LevelTests
{
	readonly ITestOutputHelper m_out;
	public LevelTests(ITestOutputHelper o) { m_out = o; }
	static SaveLoadManager Saves { get { return Singleton<SaveLoadManager>.Instance; } }
	static GameController Control { get { return MonoSingleton<GameController>.Instance; } }

	static string State()
	{
		var sm = typeof(GameController).GetField("m_stateMachine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Control);
		var cur = sm.GetType().GetProperty("CurrentState").GetValue(sm) as Delegate;
		return cur == null ? "null" : cur.Method.Name;
	}

	static string Enter(int chapter)
	{
		string data = Game.Boot();
		Game.ToSaveSlots();
		Game.Press("Action");
		Game.Frames(30);
		for (int i = 1; i < chapter; i++) Saves.CurrentProfile.UnlockChapter(i - 1);
		Game.Click("chapter_selection(Clone)/node_" + chapter);
		for (int i = 0; i < 600 && Application.loadedLevelName != "level_1_" + chapter; i++) Game.Frames(1);
		Game.Frames(2);
		return data;
	}

	[Fact]
	public void Scratch()
	{
		Enter(1);
		Saves.CurrentProfile.m_tokenCount = 3;
		string last = "";
		for (int f = 0; f < 6000; f++)
		{
			string s = State() + " " + (Find("dialog_controller").transform.childCount > 0 ? Find("dialog_controller").transform.GetChild(0).name : "") + " tier " + Control.TierNumber + " tok " + Saves.CurrentProfile.m_tokenCount;
			if (s != last) { m_out.WriteLine(f + ": " + s); last = s; }
			if (s.Contains("loot_seeder") && f % 200 == 199) { Find("loot_seeder").GetComponent<UIDialogLootSeeder>().SendMessage(Saves.CurrentProfile.m_tokenCount > 0 && Control.ChapterController.ActualLoots[0] == LootDefine.LootID.EEmpty ? "OnSpinPressed" : "OnStartPressed"); }
			if (s.Contains("(Clone)") && !s.Contains("loot") && f % 200 == 199) Game.Press("Action");
			if (s.StartsWith("UpdateTierEnd1") && f % 600 == 599) { Saves.CurrentProfile.m_tokenCount = 1; }
			if (s.StartsWith("UpdatePlaying") && f % 100 == 50) { Game.Press("Action"); Game.Frames(60); Transform sp = Find("launcher").transform.Find("Start_Point"); m_out.WriteLine("kids " + sp.childCount + (sp.childCount > 0 ? sp.GetChild(0).name + " parent " + sp.GetChild(0).parent.name : "")); foreach (Duck d in UnityEngine.Object.FindObjectsOfType(typeof(Duck))) if (d.transform.parent != null && d.transform.parent.name != "brace") { m_out.WriteLine("duck " + d.name + " in " + d.transform.parent.name); EngineLoop.SendTouch(d.gameObject, Find("launch_trigger"), "Exit"); } m_out.WriteLine("launcher " + Control.m_launcher.GetDuckCount() + " brace " + Control.m_brace.GetDuckCount() + " timer " + Control.TierTimerIsRunning); }
			Game.Frames(1);
		}
	}
	static GameObject Find(string n) { return Game.Find(n); }
}
