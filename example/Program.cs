/*
 * Reads a script of commands from standard input, splits each line into a verb and the text after
 * it, and turns that text into input through Host, which the following Host.Frame call consumes.
 * Blank and unknown lines run no frame, and "type" runs one frame per character. The loop ends at
 * the end of input, on "quit", or once the game itself sets Host.quit.
 */
using System;
using System.Globalization;
using UnityEngine;

// The host's part: boots the game at scene 0, then takes one command a line from standard input.
// Each command but wait, screen and quit is followed by one frame.
public static class Program {
	static float Number(string text) {
		// The invariant culture makes "0.5" parse with a dot whatever the machine's locale.
		// Malformed text throws FormatException, which nothing here catches.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	public static void Main() {
		Host.Boot(GameScenes.All, 0);
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null) {
			// The limit of 2 keeps everything after the first space in one piece, so "type my
			// name" gives rest "my name", spaces included.
			string[] words = line.Trim().Split(' ', 2);
			string rest = words.Length > 1 ? words[1] : "";
			string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (words[0]) {
			case "wait":
				Host.Run(Number(rest));
				continue;
			case "key":
				Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), rest));
				break;
			case "button":
				Host.Button(rest);
				break;
			case "axis":
				Host.Axis(args[0], Number(args[1]));
				break;
			case "mouse":
				Host.Mouse(Number(args[0]), Number(args[1]));
				break;
			case "click":
				// The optional third number picks the mouse button and defaults to 0.
				Host.Click(Number(args[0]), Number(args[1]), args.Length > 2 ? int.Parse(args[2]) : 0);
				break;
			case "gui":
				Host.Gui(rest);
				break;
			case "type":
				// Each character gets a frame of its own because Frame clears Input.inputString at
				// its end, so "ab" is seen as "a" in one frame and "b" in the next.
				foreach (char c in rest) {
					Host.Type(c);
					Host.Frame();
				}
				continue;
			case "screen":
				Console.WriteLine("--- screen, scene " + Application.loadedLevel);
				foreach (string shown in Host.Screen()) {
					Console.WriteLine("  " + shown.Replace("\n", "\\n"));
				}
				continue;
			case "quit":
				return;
			case "":
				continue;
			default:
				Console.WriteLine("Unknown command: " + line);
				continue;
			}
			Host.Frame();
		}
	}
}
