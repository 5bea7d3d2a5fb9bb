// The scenes of the game, built in code from the game's own components with blank placeholder art
// (textures, clips and meshes that have names and sizes only), in build order.
using System;
using UnityEngine;

/// <summary>
/// Builds the game's scenes in code. Register hands Host one builder per scene name, plus the
/// shared globals object. Each builder creates a scene's objects, wires the game's components to
/// one another and fills their fields with named textures, clips, materials and meshes. Race serves
/// four scenes and chooses the splat colours and the extras from its race number.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Layer numbers, used both as an object's layer and in masks built as 1 &lt;&lt; layer. For
	/// example, Ground 9 gives mask 512. Obj leaves an object on layer 0 unless a layer is passed.
	/// </summary>
	const int Waypoints = 1, IgnoreRaycast = 2, Ground = 9, Gui = 10, Karts = 11, Bullets = 12;
	/// <summary>
	/// The four playable characters. Race builds character data in this order, and Workshop builds
	/// its selector entries in this order.
	/// </summary>
	static readonly CharacterType[] characters = { CharacterType.Pucca, CharacterType.Garu, CharacterType.Abyo, CharacterType.Tobe };

	/// <summary>
	/// Program.Main calls this before Host.Load, so every scene name must be registered before the
	/// first load. Titles and the three Terrain scenes all share Race, which gets the race number
	/// and whether a race is actually played (false only for Titles).
	/// </summary>
	public static void Register()
	{
		Host.AddScene("Loader", Loader);
		Host.AddScene("Titles", () => Race(0, false));
		Host.AddScene("Terrain 001", () => Race(1, true));
		Host.AddScene("Terrain 002", () => Race(2, true));
		Host.AddScene("Terrain 003", () => Race(3, true));
		Host.AddScene("Workshop", Workshop);
		// Globals() runs once here at registration, not on each scene load. Program's cookies
		// command finds the resulting object with GameObject.Find("*Globals").
		Host.AddResource("*Globals", Globals());
	}

	// Placeholder art.
	static Texture2D Tex(string name, int w = 64, int h = 64) => new Texture2D(w, h) { name = name };
	/// <summary>
	/// Clip length counts where code reads it. AudioSourcex, for example, destroys a one-shot
	/// object after length / pitch seconds.
	/// </summary>
	static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };
	static Material Mat(string name) => new Material((Shader)null) { name = name };
	/// <summary>
	/// Each extra string becomes one GUIStyle in customStyles. For example, Skin("Menu Skin",
	/// "mute") has a single custom style built from "mute".
	/// </summary>
	static GUISkin Skin(string name, params string[] styles) => new GUISkin { name = name, customStyles = Array.ConvertAll(styles, s => new GUIStyle(s)) };
	/// <summary>
	/// The crumb keeps AudioCrumb's default volume of 1.
	/// </summary>
	static AudioCrumb Crumb(string name, float length) => new AudioCrumb { clip = Clip(name, length) };
	static AnimationClip Anim(string name, float length) => new AnimationClip { name = name, length = length };

	/// <summary>
	/// The parent is set before the position, so x, y, z are offsets from the parent. With no
	/// parent they are world coordinates. The if relies on the Unity object's bool test, so a null
	/// parent leaves the object at the root.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, int layer = 0)
	{
		var go = new GameObject(name) { layer = layer };
		// If the parent were set after localPosition, the world position would be kept instead,
		// and the offsets would no longer be relative to the parent.
		if (parent) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// Shorthand for AddComponent, used throughout the builders.
	/// </summary>
	static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

	/// <summary>
	/// A trigger box lets karts pass through it while the components on the object still receive
	/// trigger events instead of collisions.
	/// </summary>
	static BoxCollider Trigger(GameObject go, float x, float y, float z)
	{
		var box = Add<BoxCollider>(go);
		box.size = new Vector3(x, y, z);
		box.isTrigger = true;
		return box;
	}

	/// <summary>
	/// Emission is off unless asked for, so the emitter stays idle until a component turns it on or
	/// calls Emit, as Fireworks does. Equal min and max energy give every particle the same
	/// lifetime in seconds.
	/// </summary>
	static ParticleEmitter Emitter(GameObject go, bool emit = false, float energy = 1)
	{
		var e = Add<ParticleEmitter>(go);
		e.emit = emit;
		e.minEnergy = e.maxEnergy = energy;
		return e;
	}

	/// <summary>
	/// x, y, w, h become the pixel inset, which is measured in pixels from the object's position.
	/// The texture is a fresh one named after the string.
	/// </summary>
	static GUITexture Picture(GameObject go, string texture, float x, float y, float w, float h)
	{
		var t = Add<GUITexture>(go);
		t.texture = Tex(texture);
		t.pixelInset = new Rect(x, y, w, h);
		return t;
	}

	static GUIText Text(GameObject go, float x, float y, string text = "")
	{
		// For a GUIText the position is a screen fraction, so (0.5, 0.5) is the centre of the
		// screen.
		go.transform.position = new Vector3(x, y, 0);
		var t = Add<GUIText>(go);
		t.text = text;
		return t;
	}

	// A one-off effect: particles, a sound, then gone.
	static GameObject Effect(string name, float life)
	{
		// The effect emits at once, stops after 0.1 s and its particles live 0.3 s. The object is
		// therefore gone after life seconds, and life must be at least 0.4 for the last particles
		// to finish. Every caller passes 0.5 or 1.
		var go = Host.Asset(name);
		Emitter(go, true, 0.3f);
		Add<StopEmittingAfterDelay>(go).delay = 0.1f;
		Add<DestroyAfterDelay>(go).delay = life;
		Add<PlayOneShotAudio>(go).clip = Clip(name, 0.5f);
		return go;
	}

	/// <summary>
	/// The Loader scene is a single object carrying the loading screen and EnsureGlobals.
	/// </summary>
	static void Loader()
	{
		var loader = Obj("Loader");
		var screen = Add<LoaderScreen>(loader);
		screen.skin = Skin("Loader Skin");
		screen.logo = Tex("Logo");
		Add<EnsureGlobals>(loader);
	}

	/// <summary>
	/// Builds the object shared across scenes. Its CookieManager is where Program's cookies command
	/// delivers OnCookiesRead.
	/// </summary>
	static GameObject Globals()
	{
		var globals = Host.Asset("*Globals");
		var swooper = Host.Asset("Swooper");
		// The swooper text sits at screen fraction (0.5, 0.6) and removes itself after 2 s.
		// GameManager receives its GUIText component, not the object.
		Text(swooper, 0.5f, 0.6f);
		Add<DestroyAfterDelay>(swooper).delay = 2;
		Add<GameManager>(globals).genericTextSwooper = swooper.guiText;
		Add<CookieManager>(globals);
		Add<PrefsManager>(globals);
		var jukebox = Add<Jukebox>(globals);
		// Intros are optional: two of the songs have none. Only the instrumental theme lowers its
		// volume, to 0.8.
		jukebox.songs = new[] {
			new Song { name = "Theme", intro = Clip("Theme Intro", 4), main = Clip("Theme", 60) },
			new Song { name = "Theme (Instrumental)", main = Clip("Theme (Instrumental)", 60), volumeModifier = 0.8f },
			new Song { name = "Game1", intro = Clip("Game1 Intro", 2), main = Clip("Game1", 90) },
			new Song { name = "Ending", main = Clip("Ending", 30) } };
		// The score server's address: SCORE_SERVER names it.
		Add<HighscoreManager>(globals).url = System.Environment.GetEnvironmentVariable("SCORE_SERVER") ?? "http://127.0.0.1:8080/";
		Add<Wipe>(globals).skin = Skin("Wipe Skin");
		return globals;
	}

	// The course runs down the mountain from z 20 to z 180, weaving across x 100.
	static Vector3 Course(float t) => new Vector3(100 + 20 * (float)Math.Sin(t * Math.PI * 2), 0, 20 + 160 * t);

	/// <summary>
	/// The terrain is 200 by 200 with heights in 0..1 of 20 units. Row 0 (z 0) is at 0.4, 8 units
	/// high, and row 32 (z 200) is at 0.1, 2 units high, plus a ripple of ±0.01 along x. For
	/// example, row 16 (z 100) is 0.25, about 5 units.
	/// </summary>
	static Terrain MakeTerrain(int race)
	{
		var data = new TerrainData { name = "Terrain Data", size = new Vector3(200, 20, 200) };
		var heights = new float[33, 33];
		for (int y = 0; y < 33; y++)
			for (int x = 0; x < 33; x++)
				heights[y, x] = 0.4f - 0.3f * y / 32f + 0.01f * (float)Math.Sin(x * 0.7f);
		// The heights array is indexed [row, column], so the first index runs along z, as
		// SetHeights expects.
		data.SetHeights(0, 0, heights);
		// The splat map: grass off the course; on it dirt, pavement on the second course, snow on the third.
		var splat = Tex("Splat", 64, 64);
		for (int y = 0; y < 64; y++)
			for (int x = 0; x < 64; x++)
			{
				// Each splat pixel covers 200 / 64 = 3.125 units, so pixel (32, 32) is world (100,
				// 100).
				float wx = x * 200 / 64f, wz = y * 200 / 64f;
				// Course's t is recovered from z as (z − 20) / 160. At z 100 that gives t 0.5 and
				// course x 100. The strip from z 10 to 190 gives t from −0.0625 to 1.0625, so it
				// runs slightly past both ends of the course, 8 units to each side.
				bool onCourse = wz > 10 && wz < 190 && Math.Abs(wx - Course((wz - 20) / 160).x) < 8;
				// Whichever channel is 1 selects the splat layer. Off the course that is red.
				// Races 0 and 1 take the last branch, green. Race 2 sets no channel, and race 3
				// uses blue.
				splat.SetPixel(x, y, !onCourse ? new Color(1, 0, 0, 0) : race == 2 ? new Color(0, 0, 0, 0) : race == 3 ? new Color(0, 0, 1, 0) : new Color(0, 1, 0, 0));
			}
		data.alphamapTextures = new[] { splat };
		data.lightmap = Tex("Terrain Lightmap");
		var go = Obj("Terrain", layer: Ground);
		Add<Terrain>(go).terrainData = data;
		Add<TerrainCollider>(go);
		// The Terrain component is read back from the object so callers can pass it to OnGround.
		return go.GetComponent<Terrain>();
	}

	/// <summary>
	/// The incoming y is discarded and replaced with the terrain height at p's x and z, plus above.
	/// p is a struct copy, so the caller's vector is unchanged.
	/// </summary>
	static Vector3 OnGround(Terrain terrain, Vector3 p, float above) { p.y = terrain.SampleHeight(p) + above; return p; }

	/// <summary>
	/// With asset true the root comes from Host.Asset, as for the race's character prefabs. With
	/// false it is a plain object, as for Workshop's models. Each clip is added under its own name.
	/// </summary>
	static Transform CharacterModel(CharacterType type, bool asset)
	{
		var root = asset ? Host.Asset(type.ToString()) : Obj(type.ToString());
		root.transform.localPosition = new Vector3(0, 0.35f, -0.1f);
		var animation = Add<Animation>(root);
		animation.AddClip(Anim("Sittin Pose", 2), "Sittin Pose");
		// These four clips last 1 s each; the two hit clips last 1.2 s and the sitting pose lasts
		// 2 s.
		foreach (var name in new[] { "Lean Right", "Lean Left", "Hair Moves Up", "Stunned" }) animation.AddClip(Anim(name, 1), name);
		animation.AddClip(Anim("Hit Left", 1.2f), "Hit Left");
		animation.AddClip(Anim("Hit Right", 1.2f), "Hit Right");
		var torso = Obj("Torso", root.transform, 0, 0.3f);
		foreach (var side in new[] { "Left", "Right" })
		{
			// The left shoulder is at x −0.2 and the right at +0.2, both 0.1 above the torso. Each
			// hand hangs 0.2 below its shoulder and holds a weapon mesh using that character's
			// material.
			var shoulder = Obj(side + "_Shoulder", torso.transform, side == "Left" ? -0.2f : 0.2f, 0.1f);
			var hand = Obj(side + "_Hand", shoulder.transform, 0, -0.2f);
			var holder = Obj(side + "_Hand_Weapon", hand.transform);
			Add<MeshRenderer>(Obj("Weapon", holder.transform)).sharedMaterial = Mat(type + " Weapon");
		}
		return root.transform;
	}

	/// <summary>
	/// Builds the template kart that RaceManager copies. It includes the physics body, engine
	/// sound, four wheels, body meshes, and the prefabs for the AI's weapons and the character's
	/// punch.
	/// </summary>
	static Car Kart(Terrain terrain)
	{
		var kart = Host.Asset("Kart");
		kart.layer = Karts;
		var body = Add<Rigidbody>(kart);
		body.mass = 10;
		var box = Add<BoxCollider>(kart);
		box.center = new Vector3(0, 0.3f, 0);
		box.size = new Vector3(1, 0.4f, 1.6f);
		var engine = Add<AudioSource>(kart);
		engine.clip = Clip("Engine", 2);
		engine.loop = true;
		var car = Add<Car>(kart);
		// Wheels test only the ground layer, mask 512.
		car.wheelCollideLayers = 1 << Ground;
		// A factory, so each wheel type gets its own friction objects.
		var friction = new Func<WheelFriction>(() => new WheelFriction());
		car.wheelTypes = new[] {
			new WheelType { suspensionSize = 0.25f, suspensionSpring = 60, suspensionShock = 12, radius = 0.25f, mass = 0.5f, width = 0.2f, forwardFriction = friction(), sidewaysFriction = friction() },
			new WheelType { suspensionSize = 0.25f, suspensionSpring = 60, suspensionShock = 12, radius = 0.25f, mass = 0.5f, width = 0.2f, forwardFriction = friction(), sidewaysFriction = friction() } };
		var wheels = new Wheel[4];
		for (int i = 0; i < 4; i++)
		{
			bool front = i < 2;
			// Indices 0 and 1 are front wheels (z +0.55) and 2 and 3 are rear (z −0.55). Even
			// indices are left (x −0.45) and odd are right. So 0 is front-left and 3 is
			// rear-right. Front wheels use type 0 and steer; all four are driven.
			var axle = Obj("Axle " + i, kart.transform, i % 2 == 0 ? -0.45f : 0.45f, 0.2f, front ? 0.55f : -0.55f, Karts);
			var suspension = Obj("Suspension", axle.transform, layer: Karts);
			var wheel = Obj("Wheel", suspension.transform, layer: Karts);
			wheels[i] = new Wheel { axleTransform = axle.transform, suspensionTransform = suspension.transform, wheelTransform = wheel.transform,
				wheelTypeIndex = front ? 0 : 1, steering = front, driven = true };
		}
		car.wheels = wheels;
		var bodyRoot = Obj("Body_Root", kart.transform, layer: Karts);
		Add<MeshRenderer>(bodyRoot).sharedMaterial = Mat("Wagon");
		// Front_Wheel is nested inside Front Wheel, which sits 0.1 up and 0.7 ahead under
		// Body_Root.
		var frontWheel = Obj("Front_Wheel", Obj("Front Wheel", bodyRoot.transform, 0, 0.1f, 0.7f, Karts).transform, layer: Karts);
		Add<MeshRenderer>(Obj("Front_Wheel_Mesh", frontWheel.transform, layer: Karts)).sharedMaterial = Mat("Front Wheel");

		var happy = Host.Asset("Happy People");
		Emitter(happy);
		Add<HappyPeople>(happy).clip = Clip("Happy People", 3);
		// Car receives the HappyPeople component, whose emitter is idle.
		car.happyPeoplePrefab = happy.GetComponent<HappyPeople>();

		var ai = Add<CarAI>(kart);
		// Shots spawn 0.5 up and 1 ahead of the kart.
		ai.fireballSpawnLocation = Obj("Weapon Spawn", kart.transform, 0, 0.5f, 1, Karts).transform;
		var bullet = Host.Asset("Bullet");
		bullet.layer = Bullets;
		Add<Rigidbody>(bullet).useGravity = false;
		Add<SphereCollider>(bullet).isTrigger = true;
		var shot = Add<Bullet>(bullet);
		shot.hitCarExplosion = Effect("Car Explosion", 1);
		shot.hitGenericExplosion = Effect("Explosion", 1);
		// The ray mask is ground plus default layer 0: 512 | 1 = 513. That includes Race's wall,
		// which stays on layer 0.
		shot.raycastLayerMask = (1 << Ground) | 1;
		var fireball = Host.Asset("Fireball");
		var fire = Add<Fireball>(fireball);
		fire.bulletPrefab = shot;
		fire.flashPrefab = Effect("Muzzle Flash", 0.5f).transform;
		fire.crumb = Crumb("Fire", 0.4f);
		fire.clip = Clip("Fireball", 1);
		// The AI receives the Fireball component, which in turn holds the bullet component and the
		// muzzle flash transform.
		ai.fireballPrefab = fire;
		var boost = Host.Asset("Boost");
		Emitter(boost, false, 0.5f);
		Add<Boost>(boost).clip = Clip("Boost", 1);
		ai.boostPrefab = boost.GetComponent<Boost>();
		// Add's argument is the shield object itself; only its Shield component is kept.
		var shield = Add<Shield>(Host.Asset("Shield"));
		shield.clip = Clip("Shield Up", 1);
		shield.deactivateClip = Clip("Shield Down", 1);
		ai.shieldPrefab = shield;

		var character = Add<Character>(kart);
		character.punchCrumb = Crumb("Punch", 0.3f);
		character.thwackCrumb = Crumb("Thwack", 0.3f);
		var puff = Effect("Punch Burst", 0.5f);
		Add<Rigidbody>(puff).useGravity = false;
		// The gravity-free Rigidbody is handed to Character through the effect's rigidbody
		// property.
		character.punchBurst = puff.rigidbody;
		return car;
	}

	// The track builder: Titles (a demo race of AI karts behind the menu) and the three races.
	static void Race(int race, bool inGame)
	{
		// First, so the globals are there before the others start.
		Add<EnsureGlobals>(Obj("Ensure Globals"));
		var terrain = MakeTerrain(race);
		// RenderSettings are global. Zones later tints this same skybox material, so it relies on
		// this line running first.
		RenderSettings.skybox = Mat("Sky Day");
		RenderSettings.fogColor = new Color(0.7f, 0.8f, 0.9f);
		RenderSettings.fogDensity = 0.002f;
		RenderSettings.ambientLight = new Color(0.4f, 0.4f, 0.4f);
		var sun = Obj("Directional Light");
		sun.tag = "DirectionalLight";
		sun.transform.rotation = Quaternion.Euler(50, -30, 0);
		Add<Light>(sun);

		// Waypoints down the course, each facing the next; the first is the start.
		var waypoints = new Waypoint[11];
		// There are 11 waypoints at t 0, 0.1 … 1, that is z 20, 36 … 180, each 0.4 above the
		// ground. Scaling x by 12 stretches the 1×4×1 trigger to 12 wide. The last waypoint gets
		// no next.
		for (int i = 0; i < waypoints.Length; i++)
		{
			var go = Obj("Waypoint " + i, layer: Waypoints);
			go.transform.position = OnGround(terrain, Course(i / 10f), 0.4f);
			go.transform.localScale = new Vector3(12, 1, 1);
			Trigger(go, 1, 4, 1);
			waypoints[i] = Add<Waypoint>(go);
			if (i == 0) go.tag = "StartWaypoint";
			if (i > 0) waypoints[i - 1].next = waypoints[i];
		}
		for (int i = 0; i < waypoints.Length; i++)
		{
			// Each waypoint faces the next one. The last takes the heading from the one before it,
			// so it faces along the final stretch. Zeroing y keeps the rotation to a level
			// heading.
			var ahead = i + 1 < waypoints.Length ? waypoints[i + 1].transform.position - waypoints[i].transform.position
				: waypoints[i].transform.position - waypoints[i - 1].transform.position;
			ahead.y = 0;
			waypoints[i].transform.rotation = Quaternion.LookRotation(ahead);
		}
		var finish = Obj("Finish Line", layer: IgnoreRaycast);
		// t 0.97 is z 175.2, between waypoint 9 (z 164) and waypoint 10 (z 180). The line takes
		// the last waypoint's heading and is 16 wide.
		finish.transform.position = OnGround(terrain, Course(0.97f), 1);
		finish.transform.rotation = waypoints[10].transform.rotation;
		Trigger(finish, 16, 4, 1);
		Add<FinishLine>(finish);
		var kill = Obj("Kill Zone", layer: IgnoreRaycast);
		// Course(0.5) has x 100, so the kill zone is centred at x 125, well outside the 8-unit
		// strip painted as course.
		kill.transform.position = OnGround(terrain, Course(0.5f) + new Vector3(25, 0, 0), 1);
		Trigger(kill, 10, 6, 30);
		Add<KillZone>(kill);
		var wall = Obj("Wall");
		// The wall sits 14 left of the course at t 0.1 (z 36) and is solid, 20 long in z.
		wall.transform.position = OnGround(terrain, Course(0.1f) + new Vector3(-14, 0, 0), 1);
		Add<BoxCollider>(wall).size = new Vector3(1, 3, 20);

		// Pickups on spawners; a taken one comes back.
		var coin = Host.Asset("Coin");
		coin.layer = IgnoreRaycast;
		// Pickups are 1.2-unit triggers on the IgnoreRaycast layer.
		Trigger(coin, 1.2f, 1.2f, 1.2f);
		Emitter(coin, true);
		Add<ParticleZoneite>(coin);
		Add<Coin>(coin).effect = Effect("Coin Sparkle", 1).transform;
		var powerups = new Transform[3];
		foreach (var type in new[] { PowerupType.Attack, PowerupType.Defend, PowerupType.Boost })
		{
			var box = Host.Asset(type + " Powerup");
			box.layer = IgnoreRaycast;
			Trigger(box, 1.2f, 1.2f, 1.2f);
			Emitter(box, true);
			Add<ParticleZoneite>(box);
			var powerup = Add<Powerup>(box);
			powerup.powerupType = type;
			powerup.effect = Effect("Powerup Sparkle", 1).transform;
			// The slot is (int)type − 1, which holds only while Attack, Defend and Boost have
			// values 1 to 3.
			powerups[(int)type - 1] = box.transform;
		}
		float[] spots = { 0.15f, 0.25f, 0.35f, 0.45f, 0.55f, 0.65f, 0.75f };
		for (int i = 0; i < spots.Length; i++)
		{
			var spawner = Obj("Spawner " + i);
			spawner.transform.position = OnGround(terrain, Course(spots[i]), 0.7f);
			Add<AudioSource>(spawner).clip = Clip("Spawn", 0.5f);
			// With playOnAwake off, the spawn sound stays silent at scene start.
			spawner.audio.playOnAwake = false;
			// Even spawners (0, 2, 4, 6) get coins. Odd spawners get powerups[i / 2 % 3]: i 1
			// gives slot 0, 3 gives slot 1, and 5 gives slot 2.
			Add<Spawner>(spawner).pickupPrefab = i % 2 == 0 ? coin.transform : powerups[i / 2 % 3];
		}
		var strip = Obj("Boost Strip", layer: IgnoreRaycast);
		strip.transform.position = OnGround(terrain, Course(0.85f), 0.5f);
		// The strip at t 0.85 (z 156) takes waypoint 8's heading, which points toward waypoint 9.
		strip.transform.rotation = waypoints[8].transform.rotation;
		Trigger(strip, 8, 2, 6);
		Add<AudioSource>(strip).clip = Clip("Boost Strip", 1);
		strip.audio.playOnAwake = false;
		Add<BoostStrip>(strip);

		// The camera.
		var camera = Obj("Main Camera", layer: IgnoreRaycast);
		camera.tag = "MainCamera";
		// The camera starts 5 units behind the course start and 2 above the ground.
		camera.transform.position = OnGround(terrain, Course(0) + new Vector3(0, 0, -5), 2);
		Add<Camera>(camera);
		var follow = Add<CarCamera>(camera);
		follow.distance = 4;
		follow.height = 1.5f;
		follow.targetHeight = 0.6f;
		follow.minimumHeight = 0.3f;
		// Camera rays test only the ground (512), and collision tests only layer 0 (1).
		follow.raycastLayers = 1 << Ground;
		follow.cameraCollideLayerMask = 1;
		// Boost widens the view to 75 and pulls the camera in to 3.2.
		follow.fieldsOfView = new[] { new FieldOfViewData { name = "Default", fov = 60, distance = 4 }, new FieldOfViewData { name = "Boost", fov = 75, distance = 3.2f } };
		Add<CustomGlowEffect>(camera);
		// Unity sends trigger messages only when one of the two colliders has a Rigidbody. The
		// kinematic body lets the camera's trigger sphere meet the static triggers without physics
		// moving it.
		Add<Rigidbody>(camera).isKinematic = true;
		Add<SphereCollider>(camera).isTrigger = true;
		Add<ZoneBoss>(camera);

		// The HUD.
		var hud = Obj("HUD", layer: Gui);
		var time = Text(Obj("Time", hud.transform, layer: Gui), 0.05f, 0.95f);
		var bonus = Text(Obj("Bonus", hud.transform, layer: Gui), 0.8f, 0.95f);
		var holder = Picture(Obj("Powerup Holder", hud.transform, layer: Gui), "Powerup Holder", 10, 10, 64, 64);
		var icon = Picture(Obj("Powerup", hud.transform, layer: Gui), "Powerup", 14, 14, 56, 56);
		var middle = Picture(Obj("Health Middle", hud.transform, layer: Gui), "Health Middle", 54, 330, 117, 16);
		// The cap starts at 54 + 117 = 171, exactly where the middle bar ends.
		var cap = Picture(Obj("Health Cap", hud.transform, layer: Gui), "Health Cap", 171, 330, 8, 16);
		var face = Picture(Obj("Health Icon", hud.transform, layer: Gui), "Health Icon", 10, 320, 40, 40);
		var bars = Picture(Obj("Black Bars", hud.transform, layer: Gui), "Black Bars", 0, 0, 560, 380);
		var lines = Picture(Obj("Motion Lines", hud.transform, layer: Gui), "Motion Lines 1", 0, 0, 560, 380);
		lines.enabled = false;
		// MotionLines gets two textures to use for the disabled motion-lines element.
		Add<MotionLines>(lines.gameObject).textures = new Texture[] { Tex("Motion Lines 1"), Tex("Motion Lines 2") };
		// Both CarCamera and RaceManager receive the same black bars.
		follow.blackBars = bars;
		// Outside a race the HUD is hidden.
		foreach (GUIElement element in hud.GetComponentsInChildren(typeof(GUIElement)))
			element.enabled = inGame && element != bars && element != lines;
		var help = Obj("Help Button", hud.transform, layer: Gui);
		// Position (1, 1) is the top-right corner. The inset −50 to −10 leaves a 10-pixel margin
		// from both edges.
		help.transform.position = new Vector3(1, 1, 0);
		Picture(help, "Help", -50, -50, 40, 40);
		// Outside a race the button object is inactive before PushButton is added to it.
		help.SetActiveRecursively(inGame);
		Add<PushButton>(help).message = "HelpButtonPressed";
		var indicator = Host.Asset("Indicator");
		// The indicator sits at the bottom centre, 16 pixels square.
		indicator.transform.position = new Vector3(0.5f, 0.1f, 0);
		Picture(indicator, "Indicator", 0, 0, 16, 16);

		// The managers.
		var managers = Obj("*Managers");
		var raceManager = Add<RaceManager>(managers);
		raceManager.inGame = inGame;
		// The intro is shown only for races 2 and 3.
		raceManager.showIntro = race >= 2;
		raceManager.templateCar = Kart(terrain);
		// Character data follows the characters array order, each prefab built by CharacterModel
		// from Host.Asset.
		raceManager.characterDatas = Array.ConvertAll(characters, c => new CharacterData {
			characterType = c, characterPrefab = CharacterModel(c, true), wagonMaterial = Mat(c + " Wagon"), frontWheelMaterial = Mat(c + " Wheel"),
			healthNormalIcon = Tex(c + " Happy"), healthMediumIcon = Tex(c + " Worried"), healthLowIcon = Tex(c + " Hurt") });
		raceManager.blackBars = bars;
		raceManager.indicatorPrefab = indicator.guiTexture;
		raceManager.puccaIndicatorTexture = Tex("Pucca Indicator");
		raceManager.garuIndicatorTexture = Tex("Garu Indicator");
		raceManager.abyoIndicatorTexture = Tex("Abyo Indicator");
		raceManager.tobeIndicatorTexture = Tex("Tobe Indicator");
		raceManager.timeText = time;
		raceManager.bonusText = bonus;
		raceManager.powerupIndicator = icon;
		raceManager.powerupIndicatorHolder = holder;
		raceManager.attackPowerupTexture = Tex("Attack");
		raceManager.defendPowerupTexture = Tex("Defend");
		raceManager.boostPowerupTexture = Tex("Boost");
		raceManager.healthMiddleGraphic = middle;
		raceManager.healthCapGraphic = cap;
		raceManager.healthIndicatorIcon = face;
		raceManager.raceFinishedCrumb = Crumb("Race Finished", 2);
		var countdown = Host.Asset("Countdown");
		// The countdown is centred text with a 3 s clip, and it removes itself after 3 s.
		Text(countdown, 0.5f, 0.5f, "3 2 1 Go!");
		Add<AudioSource>(countdown).clip = Clip("Countdown", 3);
		Add<DestroyAfterDelay>(countdown).delay = 3;
		raceManager.countdownPrefab = countdown;
		// The fireworks stand 5 beyond the course end (z 180). Their three idle rockets sit at
		// local x −5, 0 and 5, with 2 s particles.
		var fireworks = Obj("Fireworks", null, 100, 15, 185);
		for (int i = 0; i < 3; i++) Emitter(Obj("Rocket " + i, fireworks.transform, i * 5 - 5), false, 2);
		Add<Fireworks>(fireworks);
		raceManager.fireworks = fireworks;
		var vantages = Obj("Vantages");
		for (int i = 1; i <= 3; i++)
		{
			var shot = Obj(i.ToString(), vantages.transform);
			// Vantage i is at t 1 − 0.05i: z 172, 164 and 156. Each is 8 right and 3 above the
			// ground, looking at the course end (100, 0, 180). type runs from 0 to 2.
			shot.transform.position = OnGround(terrain, Course(1 - i * 0.05f) + new Vector3(8, 0, 0), 3);
			shot.transform.LookAt(Course(1));
			var vantage = Add<Vantage>(shot);
			vantage.type = i - 1;
			vantage.velocity = new Vector3(0, 0.5f, 1);
			vantage.angularVelocity = new Vector3(0, 10, 0);
			vantage.length = 3;
		}
		raceManager.vantagesContainer = vantages;

		var titles = Add<TitlesManager>(managers);
		titles.skin = Skin("Menu Skin", "mute");
		// Reflection fills every public field of TitlesManager whose type is exactly Texture. The
		// equality check skips fields declared as Texture2D or any other subtype.
		foreach (var field in typeof(TitlesManager).GetFields())
			if (field.FieldType == typeof(Texture)) field.SetValue(titles, Tex(field.Name));
		titles.crumbOnActivate = Crumb("Menu Open", 0.4f);
		titles.crumbOnDeactivate = Crumb("Menu Close", 0.4f);
		titles.crumbOnActivated = Crumb("Menu Opened", 0.2f);
		var submit = Add<SubmitScoreManager>(managers);
		submit.skin = Skin("Submit Skin");
		submit.crumbOnActivate = Crumb("Menu Open", 0.4f);
		submit.crumbOnDeactivate = Crumb("Menu Close", 0.4f);
		submit.crumbOnActivated = Crumb("Menu Opened", 0.2f);
		var environment = Add<EnvironmentManager>(managers);
		// Five idle dust and debris emitters, kept under the managers object.
		environment.rockParticleEffect = Emitter(Obj("Rock Dust", managers.transform));
		environment.roadParticleEffect = Emitter(Obj("Road Dust", managers.transform));
		environment.roadParticleEffect2 = Emitter(Obj("Road Smoke", managers.transform));
		environment.snowParticleEffect = Emitter(Obj("Snow Dust", managers.transform));
		environment.grassParticleEffect = Emitter(Obj("Grass Bits", managers.transform));
		Add<PerformanceManager>(managers);
		Add<SkidmarksManager>(Obj("Skidmarks"));

		if (!inGame)
			Add<PlayMusicOnStart>(Obj("Music")).trackName = "Theme";
		// Race 0 (Titles) gets none of these extras.
		if (race == 1) Decor(terrain, camera);
		if (race == 2) Zones(terrain);
		if (race == 3) Storm(terrain);
	}

	static Mesh Grid(string name, float size)
	{
		var mesh = new Mesh { name = name };
		var vertices = new Vector3[9];
		// Vertex i is in column i % 3 and row i / 3, spaced size / 2 apart around the centre. With
		// size 4, vertex 0 is (−2, 0, −2) and vertex 8 is (2, 0, 2).
		for (int i = 0; i < 9; i++) vertices[i] = new Vector3((i % 3 - 1) * size / 2, 0, (i / 3 - 1) * size / 2);
		mesh.vertices = vertices;
		// Eight triangles, two per cell of the 2×2 grid. No normals or UVs are set.
		mesh.triangles = new[] { 0, 3, 1, 1, 3, 4, 1, 4, 2, 2, 4, 5, 3, 6, 4, 4, 6, 7, 4, 7, 5, 5, 7, 8 };
		return mesh;
	}

	static GameObject Decal<T>(string name, Terrain terrain, float t, float side) where T : Component
	{
		var go = Obj(name);
		// The decal is 4 units square and placed 2 above the ground at course position t, shifted
		// by side in x.
		go.transform.position = OnGround(terrain, Course(t) + new Vector3(side, 0, 0), 2);
		Add<MeshFilter>(go).sharedMesh = Grid(name, 4);
		Add<MeshRenderer>(go).sharedMaterial = Mat(name);
		Add<T>(go);
		return go;
	}

	// The first course's decor.
	static void Decor(Terrain terrain, GameObject camera)
	{
		var windmill = Obj("Windmill");
		windmill.transform.position = OnGround(terrain, Course(0.2f) + new Vector3(-20, 0, 0), 0);
		// The sails sit 6 up on the windmill and are given a rotation of (0, 0, 45).
		Add<Rotate>(Obj("Sails", windmill.transform, 0, 6, 0)).rotation = new Vector3(0, 0, 45);
		Add<LookDown>(Obj("Shadow", windmill.transform, 0, 0.1f, 0));
		var river = Obj("River");
		river.transform.position = OnGround(terrain, Course(0.6f) + new Vector3(-30, 0, 0), 0.1f);
		Add<UVScroll>(river).material = Mat("River");
		var flag = Obj("Flag");
		flag.transform.position = OnGround(terrain, Course(0.02f) + new Vector3(8, 0, 0), 3);
		Add<MeshRenderer>(flag).sharedMaterial = Mat("Flag");
		Add<UVTextureAnimation>(flag);
		var logo = Obj("Course Logo", layer: Gui);
		logo.transform.position = new Vector3(0.5f, 0.9f, 0);
		Picture(logo, "Cliffside Chaos", -64, -64, 128, 128);
		Add<PixelPerfect>(logo);
		// The three decals fall at z 68, 71.2 and 74.4: centred, 2 right and 6 left of the course.
		Decal<SuckToTerrain>("Road Decal", terrain, 0.3f, 0);
		Decal<SuckToTerrainConstantly>("Kart Shadow", terrain, 0.32f, 2);
		Decal<MorphToTerrain>("Track Edge", terrain, 0.34f, -6);
		var haze = Obj("Heat Haze");
		haze.transform.position = OnGround(terrain, Course(0.4f) + new Vector3(12, 0, 0), 2);
		var distortion = Add<Distortion>(haze);
		distortion.cam = Add<Camera>(Obj("Haze Camera", haze.transform));
		distortion.quad = Add<MeshRenderer>(Obj("Haze Quad", haze.transform));
		distortion.quad.sharedMaterial = Mat("Haze");
		// Add returns the component, and the Camera goes onto its object, a child of the main
		// camera.
		Add<ChangeToDontClearAtStart>(Obj("Overlay Camera", camera.transform)).gameObject.AddComponent<Camera>();
		var cheer = Obj("Crowd Cheer");
		cheer.transform.position = OnGround(terrain, Course(0), 1);
		Add<PlayOneShotAudio>(cheer).clip = Clip("Crowd Cheer", 2);
	}

	// The second course: environments that blend the sky and light, and zones of decor.
	static void Zones(Terrain terrain)
	{
		// This tints the skybox material Race assigned to RenderSettings, not the sunset sky.
		RenderSettings.skybox.SetColor("_Tint", new Color(0.5f, 0.5f, 0.5f));
		var sunset = Obj("Sunset Environment", layer: IgnoreRaycast);
		sunset.transform.position = OnGround(terrain, Course(0.7f), 0);
		// The sunset trigger is 80×60×60 at t 0.7 (z 132).
		Trigger(sunset, 80, 60, 60);
		var sky = Mat("Sky Sunset");
		sky.SetColor("_Tint", new Color(1, 0.6f, 0.4f));
		var glowing = Obj("Lanterns");
		var environment = Add<Environment>(sunset);
		environment.environment = new EnvironmentData { skybox = sky, fogColor = new Color(0.9f, 0.5f, 0.3f), fogDensity = 0.01f,
			ambientLight = new Color(0.6f, 0.4f, 0.3f), directionalLightColor = new Color(1, 0.6f, 0.3f),
			directionalLightEulerRotation = new Vector3(10, 200, 0), glowTint = new Color(1, 0.7f, 0.5f) };
		environment.objectsToEnable = new[] { glowing };
		environment.skyboxBlendedShader = Shader.Find("Skybox/Blended");
		environment.transitionLength = 3;
		// The lanterns start inactive after being handed to the environment as objects to enable.
		glowing.SetActiveRecursively(false);

		var zone = Obj("Valley Zone", layer: IgnoreRaycast);
		zone.transform.position = OnGround(terrain, Course(0.4f), 0);
		// A unit trigger scaled by 60×40×40 covers that size in world units around t 0.4 (z 84).
		zone.transform.localScale = new Vector3(60, 40, 40);
		Trigger(zone, 1, 1, 1);
		Add<Zone>(zone);
		var trees = Obj("Trees");
		trees.transform.position = zone.transform.position + new Vector3(10, 0, 0);
		// The trees' renderer starts disabled.
		Add<MeshRenderer>(trees).enabled = false;
		Add<RendererZoneite>(trees);
		var waterfall = Obj("Waterfall");
		waterfall.transform.position = zone.transform.position + new Vector3(-10, 5, 0);
		Emitter(waterfall);
		Add<ParticleZoneite>(waterfall);
	}

	// The third course: a thunderstorm with rain and snow, and the finale's fireworks.
	static void Storm(Terrain terrain)
	{
		var lightning = Obj("Lightning");
		// The lightning is 60 beyond mid-course (z 160), 40 above the ground, and pitched 60
		// degrees down.
		lightning.transform.position = OnGround(terrain, Course(0.5f) + new Vector3(0, 0, 60), 40);
		lightning.transform.rotation = Quaternion.Euler(60, 0, 0);
		var storm = Add<LightningAndThunder>(lightning);
		storm.closeSoundEffects = new[] { Clip("Thunder Close", 3) };
		storm.farSoundEffects = new[] { Clip("Thunder Far", 4) };
		storm.lightningLightmap = Tex("Lightning Lightmap");
		// Emitter returns the emitter, and RainSplashes goes onto the same object.
		Emitter(Obj("Rain Splashes")).gameObject.AddComponent<RainSplashes>();
		var snow = Obj("Snow");
		// An idle emitter whose particles live 100 s.
		Emitter(snow, false, 100);
		var flakes = Add<Snow>(snow);
		flakes.count = 200;
		Add<UpdateAfterCamera>(snow);
	}

	// The development tools.
	static void Workshop()
	{
		Add<EnsureGlobals>(Obj("Ensure Globals"));
		var terrain = MakeTerrain(0);
		var sun = Obj("Directional Light");
		sun.tag = "DirectionalLight";
		Add<Light>(sun);
		var pivot = Obj("Pivot", null, 100, 10, 100);
		// The camera is 10 units in front of the pivot and 2 above it, and MouseOrbit circles it.
		var camera = Obj("Main Camera", null, 100, 12, 90);
		camera.tag = "MainCamera";
		Add<Camera>(camera);
		Add<CustomGlowEffect>(camera);
		Add<MouseOrbit>(camera).target = pivot.transform;
		var tools = Obj("Tools");
		var selector = Add<Selector>(tools);
		selector.names = Array.ConvertAll(characters, c => c.ToString());
		// Every model is built fresh and moved to the pivot's world position, so all four share
		// one spot. Names and objects follow the same character order.
		selector.gameObjects = Array.ConvertAll(characters, c => { var m = CharacterModel(c, false); m.position = pivot.transform.position; return m.gameObject; });
		// The test keys act on the first model, Pucca.
		var tester = Add<TestAnimation>(selector.gameObjects[0]);
		tester.units = new[] {
			new TestAnimationUnit { keyName = "1", clip = Anim("Wave", 1), fadeInLength = 0.3f },
			new TestAnimationUnit { keyName = "2", clip = Anim("Jump", 0.8f), fadeInLength = 0.3f } };
		var particles = Obj("Particle Test", null, 100, 10, 110);
		Emitter(particles);
		Add<ParticleTest>(particles);
		var lightmap = Add<TerrainLightmapTest>(Obj("Lightmap Test"));
		lightmap.map = Tex("Test Lightmap");
		lightmap.color = new Color(1, 0.9f, 0.6f);
		var strings = Obj("Localization");
		Add<Localization>(strings);
		Add<LocalizationTest>(strings);
		Add<TitleManager>(Obj("Title Manager")).skin = Skin("Title Skin");
	}
}
