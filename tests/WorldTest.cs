using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine world, quiet, with the game's selections at their start.
/// </summary>
public abstract class WorldTest : IDisposable
{
	protected WorldTest()
	{
		Host.Clear();
		Host.echo = false;
		GameManager.raceChoice = RaceType.Race3;
		GameManager.isQualifier = false;
		GameManager.characterChoice = CharacterType.Pucca;
		SoundFX.on = true;
		CookieManager.loaded = false;
		Localization.loaded = false;
	}

	public virtual void Dispose() => Host.Clear();

	// Objects made in build come alive once it ends, with the fields it set, as in a loaded scene.
	protected static void Scene(System.Action build)
	{
		Host.AddScene("test", build);
		Host.Load("test");
	}

	// The player's scenes, from the given one.
	protected static void Play(object scene)
	{
		Scenes.Register();
		Host.Load(scene);
	}

	protected static bool Shows(string text) => Host.Screen().Any(l => l.Contains(text));

	// Clicks the middle of the nth drawn control whose text is text.
	protected static void ClickOn(string text, int nth = 0)
	{
		var line = Host.Screen().Where(l => l.Contains("\"" + text + "\"")).Skip(nth).FirstOrDefault();
		Assert.True(line != null, "no control \"" + text + "\" on screen:\n" + string.Join("\n", Host.Screen()));
		var r = RectOf(line);
		Host.Click(r.x + r.width / 2, r.y + r.height / 2);
	}

	// The screen rect of a line of Host.Screen().
	protected static Rect RectOf(string line)
	{
		var n = Regex.Match(line, @"x:(-?[\d.]+), y:(-?[\d.]+), width:([\d.]+), height:([\d.]+)").Groups;
		float F(int i) => float.Parse(n[i].Value, CultureInfo.InvariantCulture);
		return new Rect(F(1), F(2), F(3), F(4));
	}

	protected static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

	protected static T Make<T>(string name = "test") where T : Component => new GameObject(name).AddComponent<T>();
}
