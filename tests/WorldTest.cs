using System;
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
	}

	public virtual void Dispose() => Host.Clear();

	// Objects made in build come alive once it ends, with the fields it set, as in a loaded scene.
	protected static void Scene(System.Action build)
	{
		Host.AddScene("test", build);
		Host.Load("test");
	}

	protected static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

	protected static T Make<T>(string name = "test") where T : Component => new GameObject(name).AddComponent<T>();
}
