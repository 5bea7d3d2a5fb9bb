// The start: the host's part that Unity's player plays. It registers the scenes that Scenes.cs
// builds, loads the asked one (or level 0), then runs frames while it reads commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		// The saved game lives in a file beside the player; PLAYER_PREFS names another.
		Host.prefsPath = System.Environment.GetEnvironmentVariable("PLAYER_PREFS")
			?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.prefs");
		if (System.Environment.GetEnvironmentVariable("WEB_PLAYER") == "1")
			Host.platform = RuntimePlatform.WindowsWebPlayer;
		Scenes.Register();
		Host.Load(args.Length > 0 ? args[0] : (object)0);
		string line;
		while ((line = Console.ReadLine()) != null && Run(line)) { }
		Host.Quit();
	}

	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	// One command; false once it says quit.
	public static bool Run(string line)
	{
		var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		switch (words[0])
		{
			case "wait": Host.Run(Number(words[1])); break;
			case "click": Host.Click(Number(words[1]), Number(words[2])); break;
			case "move": Host.Move(Number(words[1]), Number(words[2])); Host.Step(); break;
			case "key": Host.Key(string.Join(" ", words.Skip(1))); break;
			case "hold":
				var keys = string.Join(" ", words.Skip(1).Take(words.Length - 2)).Split('+');
				foreach (var k in keys) Host.Press(k);
				Host.Run(Number(words[words.Length - 1]));
				foreach (var k in keys) Host.Release(k);
				break;
			case "type": Host.Type(line.Trim().Substring(4).TrimStart()); Host.Step(); break;
			case "screen": foreach (var s in Host.Screen()) Console.WriteLine(s); break;
			// The page's answer to the web player's cookie request, as a browser would send it.
			case "cookies": GameObject.Find("*Globals")?.SendMessage("OnCookiesRead", line.Trim().Substring(7).Trim()); break;
			case "quit": return false;
			default: Console.WriteLine("unknown command: " + words[0]); break;
		}
		return true;
	}
}
