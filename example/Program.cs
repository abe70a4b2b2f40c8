// The example host: starts a level the way the native app would, then plays the gestures read from standard input.
using System;
using System.IO;
using System.Linq;

namespace Example
{
	/// <summary>
	/// Entry point for the example host; the command line picks the level, and each line of
	/// standard input becomes one gesture.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			// battle needs a file, tutorial needs a number and a file, and home takes nothing; any
			// other command prints usage and exits with 2.
			if (args.Length == 0 || (args[0] == "battle" ? args.Length < 2 : args[0] == "tutorial" ? args.Length < 3 : args[0] != "home"))
			{
				Console.Error.WriteLine("usage: battle FILE [NEXT_FILE...] | tutorial 1|2 FILE | home   (gestures on standard input)");
				return 2;
			}
			App app = new App();
			switch (args[0])
			{
				// Files after the first become queued next battles, handed out one per win post.
				case "battle": app.Battle(File.ReadAllText(args[1]), args.Skip(2).Select(File.ReadAllText).ToArray()); break;
				case "tutorial": app.Tutorial(int.Parse(args[1]), File.ReadAllText(args[2])); break;
				default: app.Home(); break;
			}
			// The level settles before the first state line, so that line shows the opening
			// screen.
			app.Run(App.SETTLE);
			app.Print();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				// Blank and # lines are skipped here, so they are not echoed.
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
				Console.WriteLine("> " + line.Trim());
				// Only ArgumentException is caught and printed; the loop then goes on, while any
				// other exception ends the program.
				try { app.Gesture(line); }
				catch (ArgumentException e) { Console.WriteLine(e.Message); }
				app.Print();
			}
			return 0;
		}
	}
}
