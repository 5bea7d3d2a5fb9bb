// Stand-in for the Unity engine's services: Time, Debug, Application, Screen, PlayerPrefs,
// Resources, SystemInfo and Gizmos (editor drawing, which does nothing here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public const float step = 0.02f;
		public static float timeScale = 1;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		internal static void Advance()
		{
			// Each frame here lasts a fixed 0.02 s of game time scaled by timeScale, and
			// realtimeSinceStartup gains the unscaled 0.02, unlike Unity, where both follow the
			// measured wall-clock frame time.
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}
		internal static void Reset() { timeScale = 1; deltaTime = time = realtimeSinceStartup = 0; }
	}

	public static class Debug
	{
		public static void Log(object message) => Host.Print(message?.ToString());
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Host.Print("Warning: " + message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Host.Print("Error: " + message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception e) => Host.Print("Exception: " + e);
		/// <summary>
		/// Draws nothing in this stub, whereas Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor, LinuxPlayer }

	public static class Application
	{
		public static RuntimePlatform platform => Host.platform;
		public static bool isEditor => false;
		public static void LoadLevel(string name) => World.pendingLevel = name;
		public static void LoadLevel(int index) => World.pendingLevel = index;
		public static bool CanStreamedLevelBeLoaded(int index) => index >= 0 && index < Host.scenes.Count;
		public static bool CanStreamedLevelBeLoaded(string name) => Host.scenes.Any(s => s.name == name);
		public static float GetStreamProgressForLevel(int index) => CanStreamedLevelBeLoaded(index) ? 1 : 0;
		public static float GetStreamProgressForLevel(string name) => CanStreamedLevelBeLoaded(name) ? 1 : 0;
		// A web player page's script; the host prints it and alone may answer.
		public static void ExternalEval(string script) => Host.Print("ExternalEval: " + script);
	}

	public static class Screen
	{
		public static int width => Host.screenWidth;
		public static int height => Host.screenHeight;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Always true in this stub, whereas Unity reports whether the graphics hardware can run
		/// image effects.
		/// </summary>
		public static bool supportsImageEffects => true;
	}

	// Kept in a file whose path the host sets, so a saved game outlives the program.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (Host.prefsPath != null && File.Exists(Host.prefsPath))
					foreach (var line in File.ReadAllLines(Host.prefsPath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return values;
			}
		}
		internal static void Reload() => values = null;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetString(string key, string value)
		{
			Values[key] = value;
			if (Host.prefsPath != null)
				File.WriteAllLines(Host.prefsPath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}
	}

	public static class Resources
	{
		public static Object Load(string path) => Host.resources.TryGetValue(path, out var o) ? o : null;
		public static Object Load(string path, Type systemTypeInstance) { var o = Load(path); return systemTypeInstance.IsInstanceOfType(o) ? o : null; }
	}
}
