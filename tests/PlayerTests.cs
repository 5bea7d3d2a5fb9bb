/*
 * Drives the game through a scripted host to check what the player meets around the races: boot,
 * the title menus, the help pages, course and character choice, the in-race help pause, the saved
 * game, music changes and the workshop scene. Each test starts a scene with Play, advances
 * simulated time with Host.Run or Host.Step, and acts through ClickOn, Host.Click, Host.Key or
 * Host.Press. It then checks the text dump from Host.Screen, the Host.log lines and static game
 * state such as GameManager fields and PlayerPrefs. Static fields keep their values from one test
 * to the next, so tests that change ratings, sound or the prefs path set them back afterwards.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Start-up, menus, saved game, music and workshop, through the scenes the player builds.
public class PlayerTests : WorldTest
{
	[Fact]
	public void StartLoadsTitlesWithOneGlobalsTheSaveAndTheTheme()
	{
		// Starts from build index 0 rather than a named scene, and expects the very first frame's
		// screen dump to hold a 100% line before Titles is reached.
		Play(0);
		Host.Step();
		Assert.Contains(Host.Screen(), l => l.Contains("100%"));
		Host.Run(1);
		Assert.Equal("Titles", Host.loadedScene);
		// Exactly one GameManager must exist after boot, and reloading Titles below must not leave
		// a second one behind.
		Assert.Single(Object.FindObjectsOfType(typeof(GameManager)));
		Assert.True(PrefsManager.Instance().loaded);
		Assert.Contains(Host.log, l => l.Contains("sound Theme Intro"));
		Assert.True(Shows("Window \"titleframe\""));
		Host.Load("Titles");
		Host.Run(0.1f);
		Assert.Single(Object.FindObjectsOfType(typeof(GameManager)));
	}

	[Fact]
	public void TitleMenuRunsASilentDemoRaceOfAIKartsWithTheFirstCharacterOnAFirstRun()
	{
		Play("Titles");
		Host.Run(1);
		Assert.True(Shows("Button \"How To\"") && Shows("Button \"RACE\"") && Shows("Button \"Scores\""));
		var race = RaceManager.Instance();
		// The title screen plays a demo race of four karts, none under player control, with the
		// first character as the player type and sound effects switched off.
		Assert.Equal(4, race.cars.Length);
		Assert.All(race.cars, c => Assert.False(c.playerControl));
		Assert.Equal(CharacterType.Pucca, race.playerType);
		Assert.False(SoundFX.on);
		Host.Run(5);
		Assert.True(race.running);
		// A lap position above 20 after five seconds shows the karts really moved, and the log
		// must still hold no fire or punch sounds, so the demo stays silent.
		Assert.True(race.cars.Max(c => c.lapPosition) > 20);
		Assert.DoesNotContain(Host.log, l => l.Contains("sound Fire") || l.Contains("sound Punch"));
	}

	[Fact]
	public void HowToPagesThroughFiveAndMuteSavesTheSound()
	{
		Play("Titles");
		Host.Run(0.5f);
		ClickOn("How To");
		Host.Run(1);
		Assert.True(Shows("The goal is simple"));
		// Back on the first page stays there, and later Next on the fifth page stays there too, so
		// paging is clamped at both ends.
		ClickOn("Back");
		Host.Run(0.1f);
		Assert.True(Shows("The goal is simple"));
		string[] pages = { "Collect coins", "arrow keys", "spacebar", "shift key" };
		foreach (var page in pages)
		{
			ClickOn("Next");
			Host.Run(0.1f);
			Assert.True(Shows(page));
		}
		ClickOn("Next");
		Host.Run(0.1f);
		Assert.True(Shows("shift key"));
		ClickOn("Back");
		Host.Run(0.1f);
		Assert.True(Shows("spacebar"));

		// Muting drops the listener volume to zero and writes sound=False into the string saved
		// under "puccasave" at once, without waiting for Done.
		ClickOn("mute");
		Host.Run(0.1f);
		Assert.Equal(0, AudioListener.volume);
		Assert.Contains("sound=False", PlayerPrefs.GetString("puccasave"));
		ClickOn("Done");
		Host.Run(1);
		Assert.Equal("titleWindow", TitlesManager.Instance().currentWindow);
	}

	[Fact]
	public void ChoosingARaceAndCharacterLoadsThatCourseWithTheChosenKart()
	{
		Play("Titles");
		Host.Run(0.5f);
		ClickOn("RACE");
		Host.Run(1);
		Assert.True(Shows("Box \"Unlocked\""));
		// The race screen shows one unlocked box and ten locked ones.
		Assert.Equal(10, Host.Screen().Count(l => l.Contains("Box \"Locked\"")));
		ClickOn("Locked", 1);
		Host.Run(1);
		Assert.Equal("levelSelectWindow", TitlesManager.Instance().currentWindow);
		ClickOn("Play");
		Host.Run(1);
		Assert.Equal("characterSelectWindow", TitlesManager.Instance().currentWindow);
		ClickOn("Garu");
		Host.Run(0.1f);
		Assert.Equal(CharacterType.Garu, GameManager.characterChoice);
		Assert.True(Shows("Race With Garu!"));
		ClickOn("Next");
		Host.Run(1);
		// The qualifier briefing states its time limit before Play! loads the first course.
		Assert.True(Shows("less than 6:00.00"));
		ClickOn("Play!");
		Host.Run(1);
		Assert.Equal("Terrain 001", Host.loadedScene);
		Assert.Equal(RaceType.Race1, GameManager.raceChoice);
		Assert.True(GameManager.isQualifier);
		Host.Run(0.5f);
		Assert.Equal("Player - Garu", RaceManager.Instance().playerCar.name);
		// A qualifier runs the player's kart alone, and the kart is named after the chosen
		// character.
		Assert.Single(RaceManager.Instance().cars);
	}

	[Fact]
	public void TheHelpButtonPausesTheRaceUntilDoneAndCanQuitToTheMenu()
	{
		Play("Terrain 001");
		Host.Run(4);
		Assert.True(RaceManager.Instance().running);
		// Clicks the help button by its screen position.
		Host.Click(530, 30);
		Host.Run(0.5f);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Shows("Quit To Menu"));
		// With timeScale at 0, Time.time must not move across another second of host steps.
		float raceTime = Time.time;
		Host.Run(1);
		Assert.Equal(raceTime, Time.time);
		ClickOn("Done");
		Host.Run(0.5f);
		Assert.Equal(1, Time.timeScale);
		// Done restores normal time and hides the menu again.
		Assert.False(TitlesManager.Instance().visible);

		Host.Click(530, 30);
		Host.Run(0.5f);
		ClickOn("Quit To Menu");
		Host.Run(0.2f);
		Assert.Equal("Titles", Host.loadedScene);
		// Quitting from the paused help screen must also reset timeScale to 1, or the title scene
		// would start frozen.
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void TheSavedGameOutlivesARestart()
	{
		// Points the host's prefs store at a temporary file, so the save is written to disk and a
		// second boot can read it back.
		Host.prefsPath = Path.GetTempFileName();
		try
		{
			Play(0);
			Host.Run(1);
			Assert.True(PrefsManager.Instance().firstTime);
			// The file content is URL-escaped, hence UnescapeDataString, and a first run writes a
			// default save with the first qualifier at rating 1.
			Assert.Contains("race1QualifierRating=1", System.Uri.UnescapeDataString(File.ReadAllText(Host.prefsPath)));
			ClickOn("How To");
			Host.Run(1);
			ClickOn("mute");
			// Bronze is saved and the live field is then reset to Locked, so finding Bronze after
			// the restart proves it came from the file and not from memory.
			GameManager.race2QualifierRating = Rating.Bronze;
			PrefsManager.Instance().Save();
			GameManager.race2QualifierRating = Rating.Locked;
			Host.Quit();

			// Clearing the host and resetting CookieManager.loaded and the volume make the second
			// boot start fresh, so it cannot inherit anything from the first.
			Host.Clear();
			CookieManager.loaded = false;
			AudioListener.volume = 1;
			Play(0);
			Host.Run(1);
			Assert.False(PrefsManager.Instance().firstTime);
			Assert.Equal(Rating.Bronze, GameManager.race2QualifierRating);
			Assert.Equal(0, AudioListener.volume);
			Assert.True(TitlesManager.Instance().isMuteChecked);
		}
		finally
		{
			// Removes the temporary save and restores the statics this test changed, even when an
			// assert fails.
			File.Delete(Host.prefsPath);
			Host.prefsPath = null;
			GameManager.race2QualifierRating = Rating.Locked;
			GameManager.sound = true;
		}
	}

	[Fact]
	public void MusicMovesFromTheThemeToTheRaceSongs()
	{
		Play(0);
		Host.Run(5);
		Assert.Contains(Host.log, l => l.Contains("sound Theme Intro"));
		// The intro is followed by a looping theme entry in the log.
		Assert.Contains(Host.log, l => l.Contains("sound Theme volume") && l.EndsWith("loop"));
		Host.Load("Terrain 001");
		Host.Run(1);
		Assert.Contains(Host.log, l => l.Contains("sound Theme (Instrumental)"));
		// On a course the theme switches to the instrumental at under half volume, and after a few
		// seconds the race song's intro starts.
		Assert.True(Jukebox.Instance().audio.volume < 0.5f);
		Host.Run(3);
		Assert.Contains(Host.log, l => l.Contains("sound Game1 Intro"));
		// Asking for an unknown song logs an error line rather than throwing.
		Jukebox.Instance().Play("No Such Song", true);
		Assert.Contains(Host.log, l => l.Contains("Couldn't find song \"No Such Song\""));
	}

	[Fact]
	public void WorkshopToolsWork()
	{
		Play("Workshop");
		Host.Run(0.5f);
		// No localization host is up here, so LocalizationTest may lack its "score" format: the game's own error.
		Assert.DoesNotContain(Host.log, l => l.Contains("Exception") && !l.Contains("LocalizationTest.OnGUI"));
		var selector = Object.FindObjectOfType(typeof(Selector));
		ClickOn("Garu");
		Host.Run(0.1f);
		Assert.NotNull(GameObject.Find("Garu"));
		Assert.Null(GameObject.Find("Pucca"));
		var camera = Camera.main.transform;
		var before = camera.position;
		// Moving the mouse orbits the camera, but once Orbit Camera turns orbiting off the same
		// kind of move leaves the camera still.
		Host.Move(300, 200);
		Host.Step();
		Assert.NotEqual(before, camera.position);
		ClickOn("Orbit Camera");
		Host.Run(0.1f);
		Assert.False(Camera.main.GetComponent<MouseOrbit>().orbit);
		before = camera.position;
		Host.Move(400, 250);
		Host.Step();
		Assert.Equal(before, camera.position);

		ClickOn("Pucca");
		Host.Run(0.1f);
		var animation = GameObject.Find("Pucca").animation;
		// Key 1 starts the Wave animation, and a weight between 0.1 and 0.9 after 0.1 s shows it
		// is still blending in.
		Host.Key("1");
		Host.Run(0.1f);
		Assert.True(animation.IsPlaying("Wave"));
		Assert.InRange(animation["Wave"].weight, 0.1f, 0.9f);

		Assert.Single(GameObject.Find("Particle Test").particleEmitter.particles);
		var saved = Terrain.activeTerrain.terrainData.lightmap;
		// Holding 5 swaps in the test lightmap, and releasing the key restores the one saved
		// before.
		Host.Press("5");
		Host.Step();
		Assert.Equal("Test Lightmap", Terrain.activeTerrain.terrainData.lightmap.name);
		Host.Release("5");
		Host.Step();
		Assert.Equal(saved, Terrain.activeTerrain.terrainData.lightmap);
		Assert.True(Shows("Button \"Practice\""));
	}
}
