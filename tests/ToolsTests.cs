/*
 * Drives the game's tester tools through the frame-by-frame engine loop and checks what they leave
 * behind: console lines, GUI lines, screen dumps, files in the server's data folder and a child
 * process's output. Each test boots the game, then feeds input through the helpers at the end:
 * Touch and Key set mouse or key state and advance frames, Menu clicks a GUI button by its text,
 * and Touches adds an input layer that records each dispatched touch as "frame phase x,y".
 * Relative rebases those frame numbers on the first event, so a replay that starts later still
 * compares equal to its recording. RunPlayer starts a separate player process with a script on
 * standard input, for runs that quit or need command-line arguments or environment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The testers' tools: input, recorder, smoke tests, debug menu, console, FPS counter, prefab test, fish flock.
public class ToolsTests
{
	[Fact]
	public void InputControllerMapsShieldPadNamesAndRemoteOk()
	{
		Game.Boot();
		// Set before the menu scene loads again, so the input code created there sees this pad
		// name; the last console line mentioning Mapping then names the mapping chosen.
		Input.SetJoystickNames("NVIDIA Controller v01.03");
		Application.LoadLevel("menu");
		Game.Frames(2);
		Assert.EndsWith("InputController -- Mapping To Shield", ConsoleLines().Last(l => l.Contains("Mapping")));
		bool visible = OnscreenConsoleView.IsVisible;
		// Visibility is compared with the value read before, so the check holds whether the
		// console starts shown or hidden: plain Debug must leave it, the pad's own button must
		// flip it.
		Game.Press("Debug");
		Assert.Equal(visible, OnscreenConsoleView.IsVisible);
		Game.Press("Debug_Shield");
		Assert.NotEqual(visible, OnscreenConsoleView.IsVisible);
		Game.ToSaveSlots();
		// Held for one frame, this key must confirm the focused save slot just as Action does.
		Key((KeyCode)10, 1);
		Game.Frames(30);
		Assert.Contains("UIMenuChapterSelection", Start.Screen());
	}

	[Fact]
	public void MenuDebugButtonsMoveTheFocusAndOkPressesIt()
	{
		Game.Boot();
		Game.ToSaveSlots();
		Assert.Contains("gui: [OK]", Start.Screen());
		Touch(1170, 205);    // Down, 130 px from the right edge and 230 from the bottom
		Touch(1170, 255);    // OK
		Game.Frames(30);
		// One Down then OK picks the profile at index 1; Assert.Same requires the manager's own
		// instance to become current.
		Assert.Same(Singleton<SaveLoadManager>.Instance.GetPlayerProfile(1), Singleton<SaveLoadManager>.Instance.CurrentProfile);
		Assert.Contains("UIMenuChapterSelection", Start.Screen());
	}

	[Fact]
	public void InputManagerDispatchesTouchAndKeyboardEvents()
	{
		Game.Boot();
		List<string> seen = Touches();
		Assert.True(InputManager.AddKeyboardHandler<KeyUpEventArgs>(InputManager.KeyUpLayer, "Action", (s, e) => seen.Add(Time.frameCount + " up " + e.keyboardEvent.keyCode)));
		Touch(5, 6);
		Game.Press("Action");
		// Frame prefixes are cut off, so only the order counts: Began, then Ended, then the
		// key-up.
		Assert.Equal(new[] { "Began 5,6", "Ended 5,6", "up Action" }, seen.Select(l => l.Substring(l.IndexOf(' ') + 1)));
		// The screenshot tool reads the events after the manager's update: each touch still reaches
		// the layers once, in its own frame.
		Menu("QA/Screenshot");
		seen.Clear();
		int frame = Time.frameCount;
		Touch(7, 8);
		// With the screenshot tool on, a touch started at frame F is seen once at F + 1 and ended
		// at F + 2, never twice.
		Assert.Equal(new[] { (frame + 1) + " Began 7,8", (frame + 2) + " Ended 7,8" }, seen);
	}

	[Fact]
	public void ReleasingRestartReloadsTheLevel()
	{
		ToLevel();
		// Taken before Restart; Unity's overloaded == makes the destroyed controller equal null
		// afterwards.
		Object controller = Object.FindObjectOfType(typeof(Pinball.GameController));
		Game.Press("Restart");
		Assert.True(controller == null);
		Assert.Equal("level_1_1", Application.loadedLevelName);
	}

	[Fact]
	public void RecordingReplaysAtTheSameFramesAndQuits()
	{
		Game.Boot();
		List<string> seen = Touches();
		Menu("QA/Smoke Test/Record");
		Touch(10, 20);
		Game.Frames(5);
		Touch(30, 40);
		Menu("QA/Smoke Test/Stop");
		// Taken before the list is cleared, so the replay can refill the same list.
		List<string> recorded = Relative(seen);
		seen.Clear();
		Menu("QA/Smoke Test/Replay");
		RunUntilQuit();
		Assert.Equal(recorded, Relative(seen));
		// Two touches give four events; the count stops two empty lists from passing as equal.
		Assert.Equal(4, recorded.Count);
	}

	[Fact]
	public void SmokeTestUploadedAndDownloadedReplaysAtTheSameFramesWithTheSameSeed()
	{
		Game.Boot();
		List<string> seen = Touches();
		// A random name keeps this upload apart from earlier runs' files in the shared server
		// data.
		string name = "test" + Guid.NewGuid().ToString("N").Substring(0, 8);
		List<string> recorded = RecordAndUpload(name, seen);
		int seed = RandomExt.Seed;
		Assert.Contains("\"rng_seed\":\"" + seed + "\"", File.ReadAllText(Path.Combine(Game.ServerData, "smoketests", name + ".json")));
		Menu("Refresh");
		Assert.Contains("[" + name + "]", EngineLoop.GuiLines);
		// Reseeding away from the recorded seed proves that selecting the test restores the stored
		// one.
		RandomExt.Init(seed + 1);
		Menu(name);
		Assert.Equal(seed, RandomExt.Seed);
		seen.Clear();
		Menu("QA/Smoke Test/Replay");
		RunUntilQuit();
		Assert.Equal(recorded, Relative(seen));
	}

	[Fact]
	public void SmokeTestNamedOnTheCommandLineRunsAndQuits()
	{
		Game.Boot();
		string name = "cli" + Guid.NewGuid().ToString("N").Substring(0, 8);
		RecordAndUpload(name, Touches());
		// RunPlayer closes the script input and reads output to its end, so this returns only
		// after the player exits.
		string output = RunPlayer("run 300\nscreen\n", "-smoketest=" + name);
		Assert.Contains("Running smoketest...", output);
		Assert.Contains("Smoketest finished.", output);
		// It quit before the script's `screen`.
		Assert.DoesNotContain("gui:", output);
	}

	[Fact]
	public void DebugMenuListsItsItemsAndPushesABuild()
	{
		Game.Boot();
		Game.Frames(1);
		foreach (string path in new[] { "QA/Screenshot", "QA/Push Build", "QA/TEST Get", "QA/TEST Post", "QA/Smoke Test", "QA/Smoke Test/Record", "QA/Smoke Test/Stop", "QA/Smoke Test/Replay", "DLC/Update" })
		{
			Assert.Contains("[" + path + "]", EngineLoop.GuiLines);
		}
		int builds = Builds();
		Menu("QA/Push Build");
		Assert.Equal(builds + 1, Builds());

		// Without the setting the menu is neither drawn nor run.
		Globals.Instance.m_systemSettings.m_enableDebugMenu = false;
		Menu("QA/Push Build");
		Assert.DoesNotContain("[QA/Push Build]", EngineLoop.GuiLines);
		// An unchanged count shows the click did nothing once the menu was off.
		Assert.Equal(builds + 1, Builds());
	}

	[Fact]
	public void ScreenshotIsSavedAfterTwoTouches()
	{
		string data = Game.Boot();
		Menu("QA/Screenshot");
		Touch(10, 10);
		// One touch is not enough: the file appears only after the second touch and a frame.
		Assert.False(File.Exists(Path.Combine(data, "screenshot.png")));
		Touch(110, 60);
		Game.Frames(1);
		byte[] png = File.ReadAllBytes(Path.Combine(data, "screenshot.png"));
		// Only the four-byte PNG signature is checked, not the image.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
	}

	[Fact]
	public void TestGetAndPostReachTheServerThroughTheProxySetting()
	{
		StringWriter server = new StringWriter();
		TextWriter original = Console.Out;
		// Request lines are read from Console.Out, so it is swapped for a StringWriter and
		// restored in finally even if the run throws.
		Console.SetOut(server);
		try
		{
			// The server's address reaches the player only as HTTP_PROXY, passed as the name and
			// value pair at the end.
			RunPlayer("run 2\nclick QA/TEST Get\nrun 2\nclick QA/TEST Post\nrun 2\n", "", "HTTP_PROXY", Game.ServerUrl);
		}
		finally
		{
			Console.SetOut(original);
		}
		Assert.Contains("GET http://qa-server.example:5000/smoketests -> 200", server.ToString());
		// The code posts "fake", which is not a JSON object: the server refuses it.
		Assert.Contains("POST http://qa-server.example:5000/smoketests/test3 -> 400", server.ToString());
	}

	[Fact]
	public void DebugButtonAndKeyToggleTheConsole()
	{
		Game.Boot();
		Game.Frames(1);
		bool visible = OnscreenConsoleView.IsVisible;
		Game.Press("Debug");
		// Debug flips whether a "Log" GUI line is drawn; five frames of the key must flip it back.
		Assert.Equal(!visible, EngineLoop.GuiLines.Contains("Log"));
		Key(KeyCode.Alpha2, 5);
		Assert.Equal(visible, Start.Screen().Contains("gui: Log"));
	}

	[Fact]
	public void ConsoleKeepsItsLastLines()
	{
		// Forty lines overflow the console: the newest is kept, the oldest dropped, and 25 to 27
		// remain.
		for (int i = 0; i < 40; i++)
		{
			OnscreenConsole.Log("line " + i);
		}
		List<string> lines = ConsoleLines();
		Assert.EndsWith(" line 39", lines.Last());
		Assert.DoesNotContain(lines, l => l.EndsWith(" line 0"));
		Assert.InRange(lines.Count, 25, 27);
	}

	[Fact]
	public void Debug2TogglesTheFpsCounterInTheLevel()
	{
		ToLevel();
		Game.Press("Debug2");
		Game.Frames(40);
		Assert.Matches(@"debug_panel/fps_counter_debug label: 60\.0 / 16\.\d / 16\.\d", Start.Screen());
		Game.Press("Debug2");
		Assert.DoesNotContain("fps_counter_debug", Start.Screen());
	}

	[Fact]
	public void HoldingAlpha0SpawnsThePinballPrefabsInSteps()
	{
		ToLevel();
		// Two frames of the held key spawn four bumpers; 125 more frames bring a second batch of
		// four.
		Key(KeyCode.Alpha0, 2);
		Assert.Equal(4, Clones("bumper(Clone)"));
		Game.Frames(125);
		Assert.Equal(8, Clones("bumper(Clone)"));
	}

	[Fact]
	public void FishFlockSwimsInsideThePlayfield()
	{
		ToLevel();
		Game.Frames(3);
		Object[] boids = Object.FindObjectsOfType(typeof(Boid));
		// Taken before ten more frames so the next checks can show the fish moved.
		Vector3 before = ((Boid)boids[0]).transform.position;
		Game.Frames(10);
		Assert.Equal(10, boids.Length);
		Assert.NotEqual(before, ((Boid)boids[0]).transform.position);
		Assert.All(boids, b => Assert.InRange(((Boid)b).transform.position.x, -8f, 8f));
		Assert.All(boids, b => Assert.InRange(((Boid)b).transform.position.z, 3f, 24f));
		// A fish wrapped onto a wall (x = 0) swims on.
		((Boid)boids[0]).pos.x = 0f;
		Game.Frames(10);
		Assert.InRange(((Boid)boids[0]).transform.position.x, -8f, 8f);
	}

	// Clicks a debug menu or smoke test window button, as `click <text>` does.
	static void Menu(string text)
	{
		EngineLoop.ClickGui(text);
		Game.Frames(2);
	}

	// A touch as `mouse x y down` then `mouse x y up`.
	static void Touch(float x, float y)
	{
		// Button 0 down for one frame, then up, so each Touch costs two frames.
		Input.SetMouse(new Vector3(x, y, 0f), 0, true);
		Game.Frames(1);
		Input.SetMouse(new Vector3(x, y, 0f), 0, false);
		Game.Frames(1);
	}

	static void Key(KeyCode key, int frames)
	{
		Input.SetKey(key, true);
		Game.Frames(frames);
		Input.SetKey(key, false);
		Game.Frames(1);
	}

	// The touch events InputManager dispatches, as "frame phase x,y".
	static List<string> Touches()
	{
		List<string> seen = new List<string>();
		InputManager.AddLayer(new InputLayer<TouchEventArgs> { Name = "touches" });
		InputManager.AddHandler<TouchEventArgs>("touches", (s, e) => seen.Add(Time.frameCount + " " + e.touchEvent.phase + " " + e.touchEvent.position.x + "," + e.touchEvent.position.y));
		return seen;
	}

	// The same events with their frames counted from the first one.
	static List<string> Relative(List<string> seen)
	{
		// Needs at least one event. Frames "105 Began 1,2" and "111 Ended 3,4" become "0 Began
		// 1,2" and "6 Ended 3,4".
		int first = int.Parse(seen[0].Split(' ')[0]);
		return seen.Select(l => (int.Parse(l.Split(' ')[0]) - first) + l.Substring(l.IndexOf(' '))).ToList();
	}

	static List<string> RecordAndUpload(string name, List<string> seen)
	{
		Menu("QA/Smoke Test/Record");
		Touch(1, 2);
		Game.Frames(4);
		Touch(3, 4);
		Menu("QA/Smoke Test/Stop");
		Menu("QA/Smoke Test");
		// Typed into the smoke test window's field, which Menu opened; Upload must then leave
		// name.json in the server data.
		EngineLoop.TypeGui(name);
		Game.Frames(1);
		Menu("Upload");
		Assert.True(File.Exists(Path.Combine(Game.ServerData, "smoketests", name + ".json")));
		return Relative(seen);
	}

	static void RunUntilQuit()
	{
		// Polls for at most 300 frames and fails if the replay never asks to quit.
		for (int i = 0; i < 300 && !EngineLoop.QuitRequested; i++)
		{
			Game.Frames(1);
		}
		Assert.True(EngineLoop.QuitRequested);
	}

	static List<string> ConsoleLines()
	{
		return OnscreenConsole.LogMessages.Cast<string>().ToList();
	}

	static int Builds()
	{
		string log = Path.Combine(Game.ServerData, "builds.log");
		// Counts only log lines that carry this exact query, so other requests in the log are
		// ignored.
		return File.Exists(log) ? File.ReadAllLines(log).Count(l => l.Contains("buildWithParameters?P4_CL=105050")) : 0;
	}

	static int Clones(string name)
	{
		// Only root objects are counted, so clones placed under a parent are missed.
		return EngineLoop.Roots().Count(r => r.name == name);
	}

	// The level, past the loot seeder, with the game input state.
	static void ToLevel()
	{
		Game.Boot();
		Game.ToSaveSlots();
		Game.Press("Action");
		Game.Frames(30);
		Game.Press("Action");
		Game.Frames(120);
		Game.Find("loot_seeder").SendMessage("OnStartPressed");
		Game.Frames(30);
		// Fails unless these presses and the loot seeder's start left the game input state
		// current.
		Assert.IsType<InputStateGame>(InputStateController.Instance.GetCurrentState());
	}

	// The player program with a script on its input; its output.
	static string RunPlayer(string script, string args, params string[] env)
	{
		// Runs the assembly holding Start under dotnet, from the temp folder, with both standard
		// streams redirected.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Start).Assembly.Location + "\" " + args)
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			WorkingDirectory = Path.GetTempPath()
		};
		start.Environment["DUCK_SERVER_URL"] = Game.ServerUrl;
		// A fresh persistent data folder per run keeps each player's saves apart from the test
		// process and other runs.
		start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(Path.GetTempPath(), "duck-tests", Guid.NewGuid().ToString("N"));
		// Extra arguments are name and value pairs; an odd trailing name is ignored.
		for (int i = 0; i + 1 < env.Length; i += 2)
		{
			start.Environment[env[i]] = env[i + 1];
		}
		using (Process player = Process.Start(start))
		{
			player.StandardInput.Write(script);
			// Closing input lets the player see the script end; reading all output before
			// WaitForExit keeps a full output pipe from blocking the player.
			player.StandardInput.Close();
			string output = player.StandardOutput.ReadToEnd();
			player.WaitForExit();
			return output;
		}
	}
}
