/*
 * Drives game behaviours through the player loop frame by frame and checks when things happen: the
 * title screen's wipe, the jukebox's intro, loop and fades, motion lines with the camera's field
 * of view, prefs that load only after cookies are read, and delayed destruction and emission stop.
 * Each test builds its objects with Make or new GameObject, advances game time with Host.Step or
 * Host.Run, then reads component state or Host.log. The prefs test changes static state,
 * GameManager ratings and CookieManager.loaded, and sets the rating back in its finally block.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EngineTests : WorldTest
{
	[Fact]
	public void WipeTriggersForOneFrameAndOnlyThenSwitchesTheScreen()
	{
		var wipe = Make<Wipe>();
		var titles = Make<TitlesManager>();
		// With the manager disabled none of its own updates run, but the coroutine started next
		// still advances, because the loop pauses coroutines only on inactive objects.
		titles.enabled = false;
		titles.StartCoroutine(titles.SwitchScreen("helpWindow"));
		int triggered = 0;
		for (int frame = 0; frame < 60; frame++)
		{
			// Taken before the step, so the else branch catches the very frame the window changes
			// and checks that the wipe had triggered exactly once by then.
			bool before = titles.currentWindow == "titleWindow";
			Host.Step();
			if (wipe.trigger)
			{
				triggered++;
				// The trigger may come only after wipeSpeed seconds of game time, and while it is
				// set the window must not yet have switched.
				Assert.True(Time.time >= wipe.wipeSpeed);
				Assert.Equal("titleWindow", titles.currentWindow);
			}
			else if (before && titles.currentWindow == "helpWindow")
				Assert.Equal(1, triggered);
		}
		Assert.Equal(1, triggered);
		Assert.Equal("helpWindow", titles.currentWindow);
		Assert.False(wipe.on);
	}

	[Fact]
	public void JukeboxPlaysIntroThenLoopsMainFadesOutAndWarnsOfUnknownSongs()
	{
		var jukebox = Make<Jukebox>();
		jukebox.songs = new[] {
			new Song { name = "Theme", intro = Clip("theme intro", 1), main = Clip("theme main", 3) },
			new Song { name = "Game1", main = Clip("game main", 3) } };
		jukebox.Play("Theme", true);
		// Checked before any step: Play starts the intro at once.
		Assert.Contains(Host.log, l => l.Contains("sound theme intro"));
		Host.Run(0.5f);
		Assert.DoesNotContain(Host.log, l => l.Contains("theme main"));
		// The intro clip lasts 1 second, so the main clip, logged as looping, may start only
		// between the 0.5 and 1.1 second marks.
		Host.Run(0.6f);
		Assert.Contains(Host.log, l => l.Contains("sound theme main") && l.EndsWith("loop"));
		Host.Run(5);
		Assert.True(jukebox.audio.isPlaying);

		// A 1-second fade: at 0.5 seconds the old clip still plays at reduced volume; by 1.1
		// seconds the new song plays at full volume.
		jukebox.Play("Game1", false, 1);
		Host.Run(0.5f);
		Assert.InRange(jukebox.audio.volume, 0.001f, 0.5f);
		Assert.Equal("theme main", jukebox.audio.clip.name);
		Host.Run(0.6f);
		Assert.Equal("game main", jukebox.audio.clip.name);
		Assert.Equal(1, jukebox.audio.volume);

		// A new request cancels the pending fade, so the first song never starts.
		jukebox.Play("Theme", true, 1);
		Host.Run(0.3f);
		// Counted 0.3 seconds into the fade, so any intro the cancelled request started later
		// would raise the count.
		int intros = Host.log.Count(l => l.Contains("sound theme intro"));
		jukebox.Play("Game1", true, 0.2f);
		Host.Run(1.5f);
		Assert.Equal(intros, Host.log.Count(l => l.Contains("sound theme intro")));
		Assert.Equal("game main", jukebox.audio.clip.name);

		jukebox.Play("Nothing", true);
		Host.Step();
		Assert.Contains(Host.log, l => l.Contains("Warning: Couldn't find song \"Nothing\""));
	}

	[Fact]
	public void MotionLinesStayOnWhileAnyBoostRunsAndTheCameraZooms()
	{
		var race = Make<RaceManager>();
		race.enabled = false;
		var camera = new GameObject("camera", typeof(Camera), typeof(CarCamera)) { tag = "MainCamera" };
		var carCamera = camera.GetComponent<CarCamera>();
		carCamera.fieldsOfView = new[] { new FieldOfViewData { name = "Default", fov = 60 }, new FieldOfViewData { name = "Boost", fov = 85 } };
		var lines = Make<MotionLines>();
		lines.textures = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) };
		// Disabled first so that enabling can only come from Activate.
		lines.guiTexture.enabled = false;
		Host.Step();

		// Two activations count as two running boosts: after one Deactivate the lines and the
		// 85-degree Boost view remain, and only the second returns to the 60-degree Default.
		MotionLines.Instance().Activate();
		MotionLines.Instance().Activate();
		Host.Run(0.3f);
		Assert.True(lines.guiTexture.enabled);
		Assert.Equal(85, camera.camera.fieldOfView, 0.01f);
		MotionLines.Instance().Deactivate();
		Host.Run(0.3f);
		Assert.True(lines.guiTexture.enabled);
		Assert.Equal(85, camera.camera.fieldOfView, 0.01f);
		MotionLines.Instance().Deactivate();
		Host.Run(0.3f);
		Assert.False(lines.guiTexture.enabled);
		Assert.Equal(60, camera.camera.fieldOfView, 0.01f);
	}

	[Fact]
	public void PrefsWaitForCookiesWriteDefaultsFirstAndReadTheSaveBackNextTime()
	{
		// Saves go to an emptied temporary file, so the first load finds no save and writes
		// defaults.
		Host.prefsPath = Path.GetTempFileName();
		File.WriteAllText(Host.prefsPath, "");
		try
		{
			var globals = new GameObject("*Globals", typeof(CookieManager), typeof(PrefsManager));
			// With the cookie manager disabled prefs must not load; once it is enabled the load
			// finishes within 0.1 seconds.
			globals.GetComponent<CookieManager>().enabled = false;
			Host.Run(0.1f);
			var prefs = globals.GetComponent<PrefsManager>();
			Assert.False(prefs.loaded);
			globals.GetComponent<CookieManager>().enabled = true;
			Host.Run(0.1f);
			Assert.True(prefs.loaded);
			Assert.True(prefs.firstTime);
			Assert.Equal(Rating.Unlocked, GameManager.race1QualifierRating);
			Assert.Equal(Rating.Locked, GameManager.race2QualifierRating);
			// The file holds URL-escaped text, so it is unescaped before looking for race 1's
			// default, written as 1.
			Assert.Contains("race1QualifierRating=1", System.Uri.UnescapeDataString(File.ReadAllText(Host.prefsPath)));

			GameManager.race2QualifierRating = Rating.Silver;
			prefs.Save();
			// Reset in memory after saving, so reading Silver back can only come from the file.
			GameManager.race2QualifierRating = Rating.Locked;
			Host.Clear();
			// The static flag is cleared by hand so the fresh objects wait for cookies again.
			CookieManager.loaded = false;
			var again = new GameObject("*Globals", typeof(CookieManager), typeof(PrefsManager)).GetComponent<PrefsManager>();
			Host.Run(0.1f);
			Assert.True(again.loaded);
			Assert.False(again.firstTime);
			Assert.Equal(Rating.Silver, GameManager.race2QualifierRating);
		}
		finally
		{
			File.Delete(Host.prefsPath);
			Host.prefsPath = null;
			GameManager.race2QualifierRating = Rating.Locked;
		}
	}

	[Fact]
	public void DelayedDestroyAndStopEmittingActAfterTheirDelay()
	{
		DestroyAfterDelay doomed = null;
		GameObject smoke = null;
		Scene(() => {
			doomed = Make<DestroyAfterDelay>("doomed");
			doomed.delay = 0.5f;
			smoke = new GameObject("smoke", typeof(ParticleEmitter));
			smoke.AddComponent<StopEmittingAfterDelay>().delay = 0.5f;
		});
		// 0.4 seconds is short of both 0.5-second delays and 0.6 is past them; Assert.True(doomed)
		// tests the object's conversion to bool, which turns false once it is destroyed.
		Host.Run(0.4f);
		Assert.True(doomed);
		Assert.NotNull(GameObject.Find("doomed"));
		Assert.True(smoke.particleEmitter.emit);
		Host.Run(0.2f);
		Assert.False(doomed);
		Assert.Null(GameObject.Find("doomed"));
		Assert.False(smoke.particleEmitter.emit);
	}
}
