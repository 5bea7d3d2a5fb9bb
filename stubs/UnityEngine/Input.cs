// Stand-in for the Unity engine's input: keys the host presses by name, the pointer and its
// buttons, and the game's axes and buttons mapped to keys by ProjectSettings/InputManager.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();
		static readonly HashSet<int> mouseDown = new HashSet<int>();
		internal static Vector2 mouse, mouseDelta;
		static Dictionary<string, (string negative, string positive)> axes;

		// Each line of the settings file: name, negative key (or -) and positive key, tab separated.
		static Dictionary<string, (string negative, string positive)> Axes
		{
			get
			{
				if (axes != null) return axes;
				axes = new Dictionary<string, (string negative, string positive)>();
				var path = Host.FindSettings("InputManager.txt");
				if (path != null)
					foreach (var line in File.ReadAllLines(path).Where(l => l.Length > 0 && !l.StartsWith("#")))
					{
						var f = line.Split('\t');
						if (f.Length >= 3) axes[f[0]] = (f[1] == "-" ? null : f[1], f[2]);
					}
				return axes;
			}
		}

		internal static void Press(string key) { key = key.ToLowerInvariant(); if (held.Add(key)) down.Add(key); }
		internal static void Release(string key) => held.Remove(key.ToLowerInvariant());
		internal static void Click(int button) => mouseDown.Add(button);
		internal static void EndFrame() { down.Clear(); mouseDown.Clear(); mouseDelta = Vector2.zero; }
		internal static void Reset() { held.Clear(); EndFrame(); axes = null; }

		public static bool GetKey(string name) => held.Contains(name.ToLowerInvariant());
		public static bool GetKeyDown(string name) => down.Contains(name.ToLowerInvariant());
		public static bool anyKeyDown => down.Count > 0 || mouseDown.Count > 0;
		public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);

		public static float GetAxis(string axisName)
		{
			if (axisName == "Mouse X") return mouseDelta.x * 0.1f;
			if (axisName == "Mouse Y") return -mouseDelta.y * 0.1f;
			if (!Axes.TryGetValue(axisName, out var a)) throw new ArgumentException("Input Axis " + axisName + " is not setup.");
			return (a.positive != null && GetKey(a.positive) ? 1 : 0) - (a.negative != null && GetKey(a.negative) ? 1 : 0);
		}
		public static bool GetButton(string buttonName)
		{
			if (!Axes.TryGetValue(buttonName, out var a)) throw new ArgumentException("Input Button " + buttonName + " is not setup.");
			return GetKey(a.positive) || (a.negative != null && GetKey(a.negative));
		}
	}
}
