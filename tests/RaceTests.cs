/*
 * Plays whole races in the built courses and checks the karts, pickups, combat, respawns, race
 * endings, scenery, weather, camera and AI. Start sets GameManager's race choice and qualifier
 * flag, loads a course and steps until RaceManager reports the race running. Drive stands in for a
 * player, holding the throttle and steering toward the AI's next waypoint. Place teleports a kart
 * and zeroes its velocity so no old momentum carries over. The race and player properties call
 * RaceManager.Instance() again on each use, so they follow whichever scene is loaded.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Races and their parts, through the scenes the player builds.
public class RaceTests : WorldTest
{
	RaceManager race => RaceManager.Instance();
	Car player => race.playerCar;

	// Loads a course and runs until the karts are released.
	void Start(string scene, RaceType type = RaceType.Race1, bool qualifier = false)
	{
		// Set before Play so they are already in place when the scene loads.
		GameManager.raceChoice = type;
		GameManager.isQualifier = qualifier;
		Play(scene);
		// Capped at 1000 steps so a race that never starts fails the assert below instead of
		// hanging, and after half a second space is tapped on every tenth step.
		for (int i = 0; i < 1000 && !race.running; i++)
		{
			if (Time.time > 0.5f && i % 10 == 0) Host.Key("space"); // skips an intro
			Host.Step();
		}
		Assert.True(race.running);
	}

	// A player holding the up arrow and steering toward the next waypoint.
	void Drive(float seconds, string extraKey = null, System.Func<bool> until = null)
	{
		Host.Press("up");
		if (extraKey != null) Host.Press(extraKey);
		// Stops early when the race ends or the until condition holds; t grows by Time.step for
		// each Host.Step, so seconds counts simulated time.
		for (float t = 0; t < seconds && !race.raceOver && (until == null || !until()); t += Time.step)
		{
			var next = player.myCarAI.nextRealWaypoint;
			// x is the waypoint's sideways offset in the kart's own frame, so a waypoint 3 units
			// to the right gives x = 3 and presses right. The ±1 dead band keeps the steering from
			// flipping on every step, and with no next waypoint x is 0 and the kart drives
			// straight.
			float x = next ? player.transform.InverseTransformPoint(next.transform.position).x : 0;
			if (x > 1) { Host.Press("right"); Host.Release("left"); }
			else if (x < -1) { Host.Press("left"); Host.Release("right"); }
			else { Host.Release("left"); Host.Release("right"); }
			Host.Step();
		}
		// Releases every key, including the extra one, so nothing stays held into the next call.
		foreach (var k in new[] { "up", "left", "right", extraKey }) if (k != null) Host.Release(k);
	}

	static void Place(Car car, Vector3 position, Vector3 forward)
	{
		car.transform.position = position;
		car.transform.rotation = Quaternion.LookRotation(forward);
		car.rigidbody.velocity = Vector3.zero;
	}

	// Each kart's position indicator lies wholly on the screen.
	static void IndicatorsOnScreen()
	{
		// Looks only at the indicator textures in the screen dump and expects four of them, one
		// per kart, each rectangle inside the host's screen size.
		var lines = Host.Screen().Where(l => l.StartsWith("GUITexture [") && l.Contains(" Indicator]")).ToList();
		Assert.Equal(4, lines.Count);
		foreach (var r in lines.Select(RectOf))
			Assert.True(r.x >= 0 && r.y >= 0 && r.xMax <= Host.screenWidth && r.yMax <= Host.screenHeight, r.ToString());
	}

	/// <summary>
	/// Finds a waypoint by its object name "Waypoint N".
	/// </summary>
	Waypoint Waypoint(int i) => GameObject.Find("Waypoint " + i).GetComponent<Waypoint>();

	[Fact]
	public void TheDemoRaceRunsAndRestarts()
	{
		Play("Titles");
		bool restarted = false;
		// The demo restarts by reloading Titles, so a second "loaded scene Titles" line in the log
		// marks the restart; the 6000-step cap bounds the wait.
		for (int i = 0; i < 6000 && !restarted; i++)
		{
			Host.Step();
			restarted = Host.log.Count(l => l.Contains("loaded scene Titles")) >= 2;
		}
		Assert.True(restarted);
	}

	[Fact]
	public void ARaceCountsDownThenDrivesWithTheHudSkidsDustAndDoppler()
	{
		Play("Terrain 001");
		Host.Run(2.5f);
		// At 2.5 s the countdown is still running, so every kart is input-locked and kinematic; by
		// 3.1 s all are released.
		Assert.All(race.cars, c => Assert.True(c.inputLocked && c.rigidbody.isKinematic));
		Host.Run(0.6f);
		Assert.True(race.running);
		Assert.All(race.cars, c => Assert.False(c.inputLocked));
		IndicatorsOnScreen();
		var start = player.transform.position;
		// Drives until the kart is 20 units from the start, by which point it must have begun its
		// first lap.
		Drive(10, until: () => Vector3.Distance(start, player.transform.position) > 20);
		Assert.True(Vector3.Distance(start, player.transform.position) > 20);
		Assert.True(player.laps >= 1);
		// The race clock reads as m:ss.hh and has moved off zero.
		Assert.Matches(@"^0:\d\d\.\d\d$", race.timeText.text);
		Assert.NotEqual("0:00.00", race.timeText.text);
		Assert.Equal(4, Object.FindObjectsOfType(typeof(GUITexture)).Count(t => ((GUITexture)t).texture?.name.EndsWith("Indicator") == true));
		Assert.True(EnvironmentManager.Instance().roadParticleEffect.particleCount > 0);
		// A moving kart's engine audio pitch differs from 1.
		Assert.NotEqual(1f, player.audio.pitch);
		// Half a second of held space leaves skid mark vertices in the shared mesh.
		Host.Press("space");
		Host.Run(0.5f);
		Host.Release("space");
		Assert.True(SkidmarksManager.instance.GetComponent<MeshFilter>().mesh.vertexCount > 0);

		Drive(1);
		var ahead = Camera.main.transform.forward;
		// Holding r turns the camera round; a negative dot product means it now faces away from
		// where it looked just before.
		Drive(4, "r", () => Vector3.Dot(ahead, Camera.main.transform.forward) < 0);
		Assert.True(Vector3.Dot(ahead, Camera.main.transform.forward) < 0);
		// Drives past half the race length, then checks the position indicators again.
		Drive(90, until: () => player.lapPosition > race.raceLength / 2);
		Assert.True(player.lapPosition > race.raceLength / 2);
		Host.Run(0.5f);
		IndicatorsOnScreen();
	}

	[Fact]
	public void PickupsGivePointsAndPowerupsThatShiftUses()
	{
		Start("Terrain 001");
		// Driving into a boost box gives 100 bonus points and holds a Boost powerup.
		var box = Object.FindObjectsOfType(typeof(Powerup)).Cast<Powerup>().First(p => p.powerupType == PowerupType.Boost);
		Place(player, box.transform.position, Vector3.forward);
		Host.Run(0.1f);
		Assert.Equal(100, player.bonus);
		Assert.Equal(PowerupType.Boost, player.heldPowerup);
		Host.Run(0.5f);
		// Shift uses the held boost: boost time runs, motion lines show and the field of view
		// widens to 75.
		Host.Key("left shift");
		Host.Run(0.3f);
		Assert.True(player.boostTime > 0);
		Assert.True(MotionLines.Instance().guiTexture.enabled);
		Assert.Equal(75, Camera.main.fieldOfView, 0.5f);

		// The held powerup is set directly so Defend and Attack are tested without finding their
		// boxes; Attack fires a bullet owned by the player.
		player.heldPowerup = PowerupType.Defend;
		Host.Key("left shift");
		Host.Run(0.1f);
		Assert.True(player.shielded);
		player.heldPowerup = PowerupType.Attack;
		Host.Key("left shift");
		Host.Run(0.1f);
		var bullet = (Bullet)Object.FindObjectOfType(typeof(Bullet));
		Assert.Equal(player, bullet.owner);

		var coin = Object.FindObjectsOfType(typeof(Coin)).Cast<Coin>().First();
		var spawner = coin.transform.parent;
		Place(player, coin.transform.position, Vector3.forward);
		Host.Run(0.1f);
		// The coin adds another 100, for 200 in all.
		Assert.Equal(200, player.bonus);
		// Moves the kart 5 units aside so it isn't standing on the spawner, then expects the coin
		// to be gone and to come back within 550 steps.
		Place(player, player.transform.position + Vector3.right * 5, Vector3.forward);
		Host.Run(0.2f);
		Assert.Null(spawner.GetComponentsInChildren(typeof(Coin)).FirstOrDefault());
		bool back = false;
		for (int i = 0; i < 550 && !back; i++)
		{
			Host.Step();
			back = spawner.GetComponentsInChildren(typeof(Coin)).Length > 0;
		}
		Assert.True(back);

		var strip = (BoostStrip)Object.FindObjectOfType(typeof(BoostStrip));
		var rival = race.cars.First(c => c != player);
		// Puts a rival 2 units before a boost strip and facing along it, so it drives onto the
		// strip.
		Place(rival, strip.transform.position - strip.transform.forward * 2, strip.transform.forward);
		Host.Run(0.3f);
		Assert.Equal(strip, rival.boostStrip);
	}

	[Fact]
	public void PunchesStunKnockAndDamageAndDeathRespawns()
	{
		Start("Terrain 001");
		var rival = race.cars.First(c => c != player);
		// Turning off the rival's AI keeps it parked beside the player.
		rival.myCarAI.enabled = false;
		// Away from the other karts, which punch too.
		var spot = Waypoint(0).transform.position + new Vector3(-40, 0, 0);
		// Lifts the spot 0.4 units above the terrain so the karts settle onto the ground.
		spot.y = Terrain.activeTerrain.SampleHeight(spot) + 0.4f;
		Place(player, spot, Vector3.forward);
		Place(rival, spot + Vector3.right * 1.5f, Vector3.forward);
		Host.Run(0.1f);
		// With health at 2, one punch leaves 1, and the second punch further down brings it to 0
		// and starts a respawn.
		rival.health = 2;
		Host.Key("f");
		Host.Run(0.2f);
		Assert.Equal(1, rival.health);
		Assert.True(rival.rigidbody.velocity.magnitude > 1);
		Assert.Contains(Host.log, l => l.Contains("sound Thwack"));

		Host.Run(0.5f);
		// A respawn that can't run leaves the way open for the next.
		rival.rigidbody.isKinematic = true;
		rival.myCarAI.StartCoroutine(rival.myCarAI.Respawn());
		rival.rigidbody.isKinematic = false;
		Place(player, spot, Vector3.forward);
		Place(rival, spot + Vector3.right * 1.5f, Vector3.forward);
		Host.Run(0.1f);
		Host.Key("f");
		Host.Run(0.3f);
		Assert.True(rival.myCarAI.respawning);
		// The respawn ends within six seconds and leaves the rival at full health.
		Host.Run(6);
		Assert.False(rival.myCarAI.respawning);
		Assert.Equal(rival.maxHealth, rival.health);
	}

	[Fact]
	public void TheKillZoneSendsTheCrowdToCarryTheKartBackOntoItsWheels()
	{
		Start("Terrain 001", RaceType.Race1, true);
		Drive(2);
		var next = player.myCarAI.nextRealWaypoint;
		var kill = GameObject.Find("Kill Zone").transform;
		Host.Press("up"); // held throughout, so the kart lands under throttle
		Place(player, kill.position, Vector3.forward);
		Host.Run(0.2f);
		Assert.True(player.myCarAI.respawning);
		Assert.NotNull(Object.FindObjectOfType(typeof(HappyPeople)));
		// Two waits, first until the crowd lifts the kart and makes it kinematic, then until it is
		// set down, plus one more step for respawning to clear.
		for (int i = 0; i < 500 && !player.rigidbody.isKinematic; i++) Host.Step();
		for (int i = 0; i < 500 && player.rigidbody.isKinematic; i++) Host.Step();
		Host.Step();
		Assert.False(player.myCarAI.respawning);
		Assert.True(Vector3.Distance(player.transform.position, kill.position) > 15);
		var toNext = next.transform.position - player.transform.position;
		// The y parts are zeroed so only the kart's heading on the ground is compared with the way
		// to the next waypoint, within 30 degrees.
		Assert.True(Vector3.Angle(Vector3.Scale(player.transform.forward, new Vector3(1, 0, 1)), Vector3.Scale(toNext, new Vector3(1, 0, 1))) < 30);
		float nearest = toNext.magnitude;
		for (float t = 0; t < 5; t += Time.step)
		{
			Host.Step();
			// For five seconds after landing, up.y above 0.5 means the kart never tilts more than
			// 60 degrees.
			Assert.True(player.transform.up.y > 0.5f, "tipped over " + t + " s after landing: up " + player.transform.up);
			nearest = Mathf.Min(nearest, Vector3.Distance(next.transform.position, player.transform.position));
		}
		Host.Release("up");
		// The kart must also get at least 5 units nearer the next waypoint than where it landed.
		Assert.True(nearest < toNext.magnitude - 5, "from " + toNext.magnitude + " only to " + nearest);
	}

	[Fact]
	public void AQualifierWonInTimeUnlocksTheChampionshipSavesAndOffersTheScoreDialog()
	{
		Start("Terrain 001", RaceType.Race1, true);
		// Sixty seconds of driving finishes the qualifier within its time.
		Drive(60);
		Assert.True(race.raceOver);
		Host.Run(3);
		Assert.Contains(Host.Screen(), l => l.Contains("You've qualified"));
		Host.Run(6);
		Assert.Equal(Rating.Unlocked, GameManager.race1ChampionshipRating);
		Assert.Contains("race1ChampionshipRating=1", PlayerPrefs.GetString("puccasave"));
		Assert.True(SubmitScoreManager.Instance().on);
		ClickOn("Exit");
		Host.Run(2);
		Assert.Equal("Titles", Host.loadedScene);
		// Resets the static rating so later tests start locked.
		GameManager.race1ChampionshipRating = Rating.Locked;
	}

	[Fact]
	public void WinningTheLastChampionshipSetsOffFireworksAndVantages()
	{
		Start("Terrain 003", RaceType.Race3);
		// Locking every other kart leaves the player to win.
		foreach (var c in race.cars) c.inputLocked = c != player;
		var finish = GameObject.Find("Finish Line").transform;
		// Six units before the finish line and facing it, with the waypoints set to the 9 to 10
		// segment so crossing the line finishes the race.
		Place(player, finish.position - finish.forward * 6, finish.forward);
		player.myCarAI.lastRealWaypoint = Waypoint(9);
		player.myCarAI.nextRealWaypoint = Waypoint(10);
		// A bonus this large earns the gold rating checked below.
		player.bonus = 20000;
		Drive(5);
		Assert.True(race.raceOver);
		for (int i = 0; i < 500 && !Host.log.Any(l => l.Contains("You win!")); i++) Host.Step();
		Host.Step();
		Assert.True(GameObject.Find("Fireworks").GetComponentsInChildren(typeof(ParticleEmitter)).Cast<ParticleEmitter>().All(e => e.emit));
		Assert.Equal(Rating.Gold, GameManager.race3ChampionshipRating);
		// After the win the camera moves to the first vantage point.
		Assert.True(Vector3.Distance(Camera.main.transform.position, GameObject.Find("Vantages/1").transform.position) < 5);
		Host.Run(7);
		Assert.Contains(Host.Screen(), l => l.Contains("(Click to Continue)"));
		GameManager.race3ChampionshipRating = Rating.Locked;
	}

	[Fact]
	public void ZonesAndEnvironmentsFollowTheCamera()
	{
		Start("Terrain 002", RaceType.Race2);
		var trees = GameObject.Find("Trees").renderer;
		var valley = GameObject.Find("Valley Zone").transform;
		// The trees render only while the camera is in the valley zone.
		Assert.False(trees.enabled);
		Place(player, valley.position + Vector3.up, Vector3.forward);
		Host.Run(0.3f);
		Assert.True(trees.enabled);
		Assert.True(GameObject.Find("Waterfall").particleEmitter.emit);
		Place(player, GameObject.Find("Sunset Environment").transform.position + Vector3.up, Vector3.forward);
		Host.Run(0.5f);
		Assert.False(trees.enabled);
		// The sunset's fog and glow colours are expected after a further 3.5 s.
		Host.Run(3.5f);
		Assert.Equal(new Color(0.9f, 0.5f, 0.3f), RenderSettings.fogColor);
		Assert.Equal(new Color(1, 0.7f, 0.5f), Camera.main.GetComponent<CustomGlowEffect>().glowTint);
		Assert.NotNull(GameObject.Find("Lanterns"));
	}

	[Fact]
	public void TheStormFlashesThundersRainsAndSnowsAroundTheCamera()
	{
		Start("Terrain 003", RaceType.Race3);
		var lightmap = Terrain.activeTerrain.terrainData.lightmap;
		bool flashed = false;
		for (int i = 0; i < 1000 && !flashed; i++)
		{
			Host.Step();
			// Steps until the terrain shows the lightning lightmap, capped at 1000 steps.
			flashed = Terrain.activeTerrain.terrainData.lightmap.name == "Lightning Lightmap";
		}
		Assert.True(flashed);
		Host.Run(7);
		Assert.Contains(Host.log, l => l.Contains("sound Thunder"));
		// Seven seconds later thunder has sounded and the normal lightmap is back.
		Assert.Equal(lightmap, Terrain.activeTerrain.terrainData.lightmap);
		var camera = Camera.main.transform.position;
		// Every rain splash lies within 40 units of the camera, and the snow within 25.
		Assert.All(GameObject.Find("Rain Splashes").particleEmitter.particles, p => Assert.True(Vector3.Distance(p.position, camera) < 40));
		Assert.True(Vector3.Distance(GameObject.Find("Snow").transform.position, camera) < 25);
	}

	[Fact]
	public void TheCameraSweepsTheIntroThenFollowsTheKart()
	{
		// Plays without Start so the intro isn't skipped, and the camera must move during it while
		// the race has not begun.
		GameManager.raceChoice = RaceType.Race2;
		Play("Terrain 002");
		Host.Run(1);
		var sweep = Camera.main.transform.position;
		Host.Run(1);
		Assert.True(Vector3.Distance(sweep, Camera.main.transform.position) > 0.5f);
		Assert.False(race.running);
		for (int i = 0; i < 1000 && !race.running; i++) Host.Step();
		Assert.True(race.running);
		Drive(3);
		var camera = Camera.main.transform.position;
		// Once driving, the camera stays 2 to 6 units from the kart, above the terrain and behind
		// it along its velocity.
		Assert.InRange(Vector3.Distance(camera, player.transform.position), 2, 6);
		Assert.True(camera.y > Terrain.activeTerrain.SampleHeight(camera));
		Assert.True(Vector3.Dot(player.transform.position - camera, player.rigidbody.velocity) > 0);
	}

	[Fact]
	public void DecorDoesWhatItsCodeSays()
	{
		Start("Terrain 001");
		Host.Run(0.5f);
		var sails = GameObject.Find("Windmill/Sails").transform.rotation;
		Host.Run(0.5f);
		Assert.NotEqual(sails, GameObject.Find("Windmill/Sails").transform.rotation);
		Assert.Equal(Quaternion.Euler(90, 0, 0).eulerAngles, GameObject.Find("Windmill/Shadow").transform.eulerAngles);
		Assert.NotEqual(Vector2.zero, ((UVScroll)Object.FindObjectOfType(typeof(UVScroll))).material.mainTextureOffset);
		Assert.Equal(new Vector2(0.25f, 0.25f), GameObject.Find("Flag").renderer.material.mainTextureScale);
		// The course logo's x scale must equal 128/560.
		Assert.Equal(128f / 560, GameObject.Find("Course Logo").transform.localScale.x, 0.001f);
		var terrain = Terrain.activeTerrain;
		foreach (var name in new[] { "Road Decal", "Kart Shadow", "Track Edge" })
		{
			var decal = GameObject.Find(name).transform;
			var corner = decal.TransformPoint(decal.GetComponent<MeshFilter>().mesh.vertices[0]);
			// Each decal's first vertex lies between 0.05 below and 0.15 above the terrain.
			Assert.InRange(corner.y - terrain.SampleHeight(corner), -0.05f, 0.15f);
		}
		// No SuckToTerrain component is left once the course has started.
		Assert.Null(Object.FindObjectOfType(typeof(SuckToTerrain)));
		Assert.NotNull(GameObject.Find("Heat Haze/Haze Camera").camera.targetTexture);
		Assert.Equal(CameraClearFlags.Nothing, GameObject.Find("Main Camera/Overlay Camera").camera.clearFlags);
		Assert.Contains(Host.log, l => l.Contains("sound Crowd Cheer"));

		// Adds a scene whose only object loads Workshop on start, and checks that the load
		// happens.
		Host.AddScene("Splash", () => new GameObject("splash").AddComponent<LoadSceneOnStart>().sceneName = "Workshop");
		Host.Load("Splash");
		Host.Run(0.1f);
		Assert.Equal("Workshop", Host.loadedScene);
	}

	[Fact]
	public void AutoAssignFindsTheNextWaypointAhead()
	{
		Play("Terrain 001");
		var waypoint = Waypoint(3);
		// With next cleared, AutoAssign must find waypoint 4 for waypoint 3.
		waypoint.next = null;
		waypoint.AutoAssign();
		Assert.Equal(Waypoint(4), waypoint.next);
	}

	[Fact]
	public void TheHomingShotPicksTheNearestVisibleRivalAheadAndItsBlastSparesAShield()
	{
		Play("Terrain 001");
		Host.Run(0.5f);
		var rivals = race.cars.Where(c => c != player).ToArray();
		var origin = Waypoint(0).transform.position + new Vector3(4, 0, 0);
		Place(player, origin, Vector3.forward);
		// Rivals sit 9 ahead, 5 ahead and half a unit right, and 3 behind, so the nearest rival
		// ahead is rivals[1].
		Place(rivals[0], origin + new Vector3(0, 0, 9), Vector3.forward);
		Place(rivals[1], origin + new Vector3(0.5f, 0, 5), Vector3.forward);
		Place(rivals[2], origin + new Vector3(0, 0, -3), Vector3.forward);
		var bullet = (Bullet)Object.Instantiate(player.myCarAI.fireballPrefab.bulletPrefab, origin + Vector3.forward, Quaternion.identity);
		bullet.owner = player;
		// The bullet moves slowly so it has time to turn before the check; its aim is taken 0.07
		// above the target's origin and must be within 3 degrees.
		bullet.rigidbody.velocity = Vector3.forward * 0.1f;
		Host.Run(0.4f);
		var aim = rivals[1].transform.position + new Vector3(0, 0.07f, 0) - bullet.transform.position;
		Assert.True(Vector3.Angle(bullet.transform.forward, aim) < 3, "angle " + Vector3.Angle(bullet.transform.forward, aim) + " fwd " + bullet.transform.forward + " aim " + aim);

		rivals[1].shielded = true;
		// The blast only strips the shield from rivals[1] and leaves its health at 4, drops the
		// rival behind to 1 and leaves the far one at 4.
		bullet.Explode();
		Assert.False(rivals[1].shielded);
		Assert.Equal(4, rivals[1].health);
		Assert.Equal(1, rivals[2].health);
		Assert.Equal(4, rivals[0].health);
	}

	[Fact]
	public void TheAICatchesUpBehindSlowsAheadAndIsPinnedNearTheEnd()
	{
		Play("Terrain 001");
		Host.Run(0.5f);
		var ai = race.cars.First(c => c != player);
		float Cheating(float aiPosition, float playerPosition)
		{
			ai.cheating = 1;
			ai.lapPosition = aiPosition;
			player.lapPosition = playerPosition;
			// Five hundred Drive calls let the cheating value settle from 1.
			for (int i = 0; i < 500; i++) ai.myCarAI.Drive();
			return ai.cheating;
		}
		// An AI 100 behind the player settles near 0.625 and one 100 ahead near 2.15, while in the
		// last 5% of the race it is held at 1.3.
		Assert.Equal(0.625f, Cheating(10, 110), 0.01f);
		Assert.Equal(2.15f, Cheating(110, 10), 0.01f);
		Assert.Equal(1.3f, Cheating(race.raceLength * 0.95f, race.raceLength), 0.001f);
	}

	[Fact]
	public void LapPositionCountsTheWayAlongTheSegment()
	{
		Play("Terrain 001");
		Host.Run(0.5f);
		Waypoint from = Waypoint(2), to = Waypoint(3);
		player.myCarAI.lastRealWaypoint = from;
		Place(player, Vector3.Lerp(from.transform.position, to.transform.position, 0.25f), Vector3.forward);
		float segment = Vector3.Distance(from.transform.position, to.transform.position);
		// A quarter of the way from waypoint 2 to 3, the lap position is waypoint 2's total
		// distance plus a quarter of the segment length.
		Assert.Equal(from.totalDistance + segment * 0.25f, race.GetLapPosition(player), 0.01f);
		// Reaching the next waypoint counts the same from either segment.
		Place(player, to.transform.position, Vector3.forward);
		float arriving = race.GetLapPosition(player);
		// Moving lastRealWaypoint on at the waypoint must not make the lap position jump.
		player.myCarAI.lastRealWaypoint = to;
		Assert.Equal(arriving, race.GetLapPosition(player), 0.01f);
	}

	[Fact]
	public void TwoKartsRespawningAtOneWaypointGetDifferentSpots()
	{
		Start("Terrain 001");
		var karts = race.cars.Take(2).ToArray();
		foreach (var kart in karts)
		{
			kart.myCarAI.lastRealWaypoint = Waypoint(2);
			kart.myCarAI.nextRealWaypoint = Waypoint(3);
			// Both karts respawn from the same waypoint segment.
			kart.myCarAI.StartCoroutine(kart.myCarAI.Respawn());
		}
		var spots = Object.FindObjectsOfType(typeof(HappyPeople)).Cast<HappyPeople>().Select(h => h.carRespawnPosition).ToArray();
		Assert.Equal(2, spots.Length);
		// Each respawn makes its own crowd, and their two spots must lie 6 to 8 units apart.
		Assert.InRange(Vector3.Distance(spots[0], spots[1]), 6, 8);
	}
}
