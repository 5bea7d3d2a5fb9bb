// The host side of the engine stand-in, for the player and the tests only: registers scenes and
// resources, makes assets, runs frames, feeds keys, clicks, pointer moves and typed text, quits,
// and reads the screen as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string prefsPath;
		public static int screenWidth = 560, screenHeight = 380;
		public static readonly List<string> log = new List<string>();
		public static bool echo = true;
		public static string loadedScene { get; private set; }
		static GUITexture hovered;

		internal static void Print(string line)
		{
			line = "[" + Time.time.ToString("0.00") + "] " + line;
			log.Add(line);
			if (echo) Console.WriteLine(line);
		}

		public static void AddScene(string name, Action build) => scenes.Add((name, build));
		public static void AddResource(string name, Object asset) => resources[name] = asset;

		// An asset (prefab): it and what is parented under it never come alive and no Find sees
		// them; Instantiate makes live copies.
		public static GameObject Asset(string name)
		{
			var go = new GameObject(name);
			go.assetRoot = true;
			return go;
		}

		// Builds the scene: objects made meanwhile come alive once it is built, fields set first.
		public static void Load(object level)
		{
			int index = level is int i ? i : scenes.FindIndex(s => s.name == (string)level);
			if (index < 0 || index >= scenes.Count) { Debug.LogError("Level '" + level + "' couldn't be loaded"); return; }
			foreach (var go in World.all.ToList().Where(g => !g.IsAsset && g.transform.parent == null && !g.keep))
				Object.DestroyImmediate(go);
			loadedScene = scenes[index].name;
			World.building = true;
			try { scenes[index].build(); }
			finally { World.building = false; }
			foreach (var go in World.all.ToList().Where(g => g.transform.parent == null)) World.Awaken(go);
			Print("loaded scene " + loadedScene);
		}

		public static void Step() => World.Step();
		public static void Run(float seconds) { for (int n = (int)Math.Round(seconds / Time.step); n > 0; n--) World.Step(); }

		public static void Press(string key) => Input.Press(key);
		public static void Release(string key) => Input.Release(key);
		public static void Key(string key) { Input.Press(key); World.Step(); Input.Release(key); }
		public static void Type(string text) => GUI.typed += text;

		public static void Move(float x, float y)
		{
			var now = new Vector2(x, y);
			Input.mouseDelta += now - Input.mouse;
			Input.mouse = now;
			var under = World.Live(typeof(GUITexture)).Cast<GUITexture>().Where(t => t.enabled && t.ScreenRect.Contains(now))
				.OrderByDescending(t => t.transform.position.z).FirstOrDefault();
			if (under == hovered) return;
			if (hovered) hovered.SendMessage("OnMouseExit", null, SendMessageOptions.DontRequireReceiver);
			hovered = under;
			if (under) under.SendMessage("OnMouseEnter", null, SendMessageOptions.DontRequireReceiver);
		}

		// A click at a screen point (y down): the GUI control under it answers in the next frame.
		public static void Click(float x, float y)
		{
			Move(x, y);
			GUI.click = new Vector2(x, y);
			Input.Click(0);
			var target = hovered;
			if (target) target.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
			World.Step();
			if (target) target.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
		}

		public static void Quit()
		{
			foreach (var b in World.Live(typeof(MonoBehaviour)).Cast<MonoBehaviour>().ToList()) World.Call(b, "OnApplicationQuit");
		}

		// The last frame's GUI controls, then each enabled GUIText and GUITexture.
		public static List<string> Screen()
		{
			var lines = GUI.screen.ToList();
			foreach (GUIText t in World.Live(typeof(GUIText)).Where(t => ((GUIText)t).enabled))
			{
				var p = t.transform.position;
				lines.Add("GUIText \"" + t.text.Replace("\n", "\\n") + "\" at (" + (p.x * screenWidth).ToString("0") + ", " + ((1 - p.y) * screenHeight).ToString("0") + ")");
			}
			foreach (GUITexture t in World.Live(typeof(GUITexture)).Where(t => ((GUITexture)t).enabled))
				lines.Add("GUITexture [" + (t.texture != null ? t.texture.name : t.name) + "] " + t.ScreenRect);
			return lines;
		}

		// For tests: an empty world, time at zero, no keys held, no scenes, and the same random numbers each time.
		public static void Clear()
		{
			Random.Seed(1);
			World.DestroyAll();
			Physics.Reset();
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			PlayerPrefs.Reload();
			scenes.Clear();
			resources.Clear();
			log.Clear();
			hovered = null;
			platform = RuntimePlatform.LinuxPlayer;
			AudioListener.volume = 1;
			loadedScene = null;
		}

		internal static string FindSettings(string file)
		{
			foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					var path = Path.Combine(dir.FullName, "ProjectSettings", file);
					if (File.Exists(path)) return path;
				}
			return null;
		}
	}
}
