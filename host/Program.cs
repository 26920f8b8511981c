// The console loop: boots the game in the current folder, then runs frames as typed commands ask and
// prints what the GUI drew and where the player is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// This many frames run after each command unless a frames line asks for another count.
	/// </summary>
	const int FewFrames = 3;

	public static int Main()
	{
		Boot.Start(Directory.GetCurrentDirectory());
		// Frames run before the first status, so the title screen has drawn something.
		Run(FewFrames);
		Console.WriteLine(Boot.Status());
		// These are the buttons that press has set down and release has not yet let go.
		HashSet<string> held = new HashSet<string>();
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			// Blank lines and lines starting with # are skipped without running a frame.
			if (line.Length == 0 || line.StartsWith("#")) continue;
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
			int frames = FewFrames;
			try
			{
				switch (command)
				{
					case "quit":
						Application.Quit();
						return 0;
					case "click":
						GUILayout.Click(arg);
						break;
					case "press":
						if (held.Contains(arg))
						{
							Input.SetButton(arg, false);   // a held one is let go for a frame first
							Run(1);
						}
						Input.SetButton(arg, true);
						held.Add(arg);
						break;
					case "release":
						Input.SetButton(arg, false);
						held.Remove(arg);
						break;
					case "axis":
						string[] words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
						// This needs a name and a number, as in "axis X 0.5". A missing number
						// throws IndexOutOfRangeException, which the catch below turns into "bad
						// command".
						Input.SetAxis(words[0], float.Parse(words[1], CultureInfo.InvariantCulture));
						break;
					case "frames":
						// The count applies to this line only; the next line starts again at
						// FewFrames.
						frames = int.Parse(arg, CultureInfo.InvariantCulture);
						break;
					default:
						Console.WriteLine("unknown command: " + line + " (click, press, release, axis, frames, quit)");
						continue;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
			{
				Console.WriteLine("bad command: " + line);
				continue;
			}
			Run(frames);
			Console.WriteLine("> " + line);
			Console.WriteLine(Boot.Status());
		}
		// At the end of input the application quits, unless the game has already asked to quit.
		if (!Engine.QuitRequested) Application.Quit();
		return 0;
	}

	static void Run(int frames)
	{
		// The loop stops early as soon as a quit is requested.
		for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Frame();
	}
}
