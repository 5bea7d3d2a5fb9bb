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
	}

	public virtual void Dispose() => Host.Clear();

	protected static T Make<T>(string name = "test") where T : Component => new GameObject(name).AddComponent<T>();
}
