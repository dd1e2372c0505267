// The start program: boots the menu scene, then runs frames and reads typed commands (a terminal or a file).
using System;
using System.IO;
using UnityEngine;

static class Program
{
	/// <summary>
	/// Printed once after boot and again for any unknown command word; each entry names a case in
	/// Run.
	/// </summary>
	const string k_help = @"commands:
  press <button>        Action, Back, Up, Down, Left, Right, Debug, Debug2, Restart (down one frame, then up)
  hold <button> | release <button>
  key <KeyCode> | holdkey <KeyCode> | releasekey <KeyCode>     e.g. key Alpha3
  axis <name> <value>   e.g. axis Horizontal -1
  run <n>               run n frames (60 a second)
  send <object> <message> [argument]   an animation event or NGUI click, e.g. send splash_screen FinishTitle
  touch <object> <object>              what physics would report when the two meet
  leave <object> <object>              what physics would report when the two part
  click <text>          click an IMGUI button by its text, e.g. click QA/Push Build (the debug menu)
  type <text>           type into the next IMGUI text field, e.g. the smoke test window's Name:
  mouse <x> <y> <down|up>   move the mouse (a touch) and press or release its button
  screen                print the active menus, dialogs, labels, sprites, IMGUI and console
  quit";

	static int Main(string[] args)
	{
		// Options such as -smoketest=<name> are the game's (CommandLineOptions); another argument is a command file.
		string file = Array.Find(args, a => !a.StartsWith("-"));
		TextReader input = file != null ? new StreamReader(file) : Console.In;
		EngineLoop.Output = Console.WriteLine;
		Start.Boot();
		Console.WriteLine(k_help);
		string line;
		// The quit flag is checked before each read, so once the game asks to quit no further
		// command is read; end of input also ends the loop.
		while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
		{
			// The split stops at three parts (command, first argument, and the rest together),
			// e.g. "send splash_screen FinishTitle 2" gives send, splash_screen and "FinishTitle
			// 2"; a line starting with # is skipped.
			string[] word = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (word.Length == 0 || word[0].StartsWith("#"))
			{
				continue;
			}
			// A bad command line (missing argument, unparsable number, unknown object from Find)
			// prints its message and the loop goes on with the next line.
			try
			{
				Run(word);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
		Console.WriteLine("quit");
		return 0;
	}

	static void Run(string[] word)
	{
		string rest = word.Length > 1 ? string.Join(" ", word, 1, word.Length - 1) : "";
		switch (word[0])
		{
			// Down and up fall in separate frames, so the game sees both the press and the
			// release.
			case "press": Input.SetButton(word[1], true); Frames(1); Input.SetButton(word[1], false); Frames(1); break;
			case "hold": Input.SetButton(word[1], true); Frames(1); break;
			case "release": Input.SetButton(word[1], false); Frames(1); break;
			case "key": Input.SetKey(Key(word[1]), true); Frames(1); Input.SetKey(Key(word[1]), false); Frames(1); break;
			case "holdkey": Input.SetKey(Key(word[1]), true); Frames(1); break;
			case "releasekey": Input.SetKey(Key(word[1]), false); Frames(1); break;
			case "axis": Input.SetAxis(word[1], float.Parse(word[2])); Frames(1); break;
			case "run": Frames(int.Parse(word[1])); break;
			// The third part is split once more into the message name and an optional string
			// argument.
			case "send": Send(Find(word[1]), word[2].Split(' ', 2)); Frames(1); break;
			case "touch": EngineLoop.SendTouch(Find(word[1]), Find(word[2].Trim())); Frames(1); break;
			case "leave": EngineLoop.SendTouch(Find(word[1]), Find(word[2].Trim()), "Exit"); Frames(1); break;
			case "click": EngineLoop.ClickGui(rest); Frames(1); break;
			case "type": EngineLoop.TypeGui(rest); Frames(1); break;
			// For "mouse 100 200 down", word[2] is "200 down": its first token is y, and the
			// button is down only when the text ends in " down"; anything else releases it.
			case "mouse": Input.SetMouse(new Vector3(float.Parse(word[1]), float.Parse(word[2].Split(' ')[0]), 0f), 0, word[2].EndsWith(" down")); Frames(1); break;
			// Prints the current state without advancing any frame.
			case "screen": Console.Write(Start.Screen()); break;
			case "quit": Application.Quit(); break;
			default: Console.WriteLine(k_help); break;
		}
	}

	static void Send(GameObject target, string[] message)
	{
		if (message.Length > 1)
		{
			target.SendMessage(message[0], message[1]);
		}
		else
		{
			target.SendMessage(message[0]);
		}
	}

	static KeyCode Key(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name);
	}

	static GameObject Find(string name)
	{
		// Objects the game instantiates carry Unity's "(Clone)" suffix.
		GameObject go = GameObject.Find(name) ?? GameObject.Find(name + "(Clone)");
		if (go == null)
		{
			throw new ArgumentException("no active object named " + name);
		}
		return go;
	}

	static void Frames(int count)
	{
		// Stops early once quit is requested; after every frame the console lines new since the
		// last check are printed, so they appear among the frames that made them.
		for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
		{
			EngineLoop.RunFrame();
			foreach (string line in Start.NewConsoleLines())
			{
				Console.WriteLine("console: " + line);
			}
		}
	}
}
