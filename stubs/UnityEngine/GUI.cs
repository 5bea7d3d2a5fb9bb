// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, Event):
// controls are laid out through groups, windows, scroll views and GUI.matrix, a host click makes
// the control under it answer, and every drawn control is kept as screen text.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum EventType { MouseDown, MouseUp, KeyDown, KeyUp, Repaint, Layout }
	public class Event
	{
		public EventType type = EventType.Repaint;
		/// <summary>
		/// This stub keeps a single event whose type stays Repaint unless the game sets it, unlike
		/// Unity, where current carries each input, layout and repaint event in turn.
		/// </summary>
		public static Event current { get; } = new Event();
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) => this.text = text;
		public GUIContent(Texture image) => this.image = image;
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}

	public class GUIStyle
	{
		public string name = "";
		public GUIStyle() { }
		public GUIStyle(string name) => this.name = name;
		public static implicit operator GUIStyle(string name) => GUI.skin.GetStyle(name);
	}

	public class GUISkin : Object
	{
		public GUIStyle[] customStyles = new GUIStyle[0];
		/// <summary>
		/// An unknown name gives a fresh style of that name in this stub, where Unity warns and
		/// falls back to its error style.
		/// </summary>
		public GUIStyle GetStyle(string styleName) => FindStyle(styleName) ?? new GUIStyle(styleName);
		public GUIStyle FindStyle(string styleName) => customStyles.FirstOrDefault(s => string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase));
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static bool enabled = true;
		public static Color color = Color.white;
		// Each script's OnGUI starts with the built-in skin, as does setting it to null.
		static GUISkin current;
		static readonly GUISkin builtin = new GUISkin { name = "Default" };
		public static GUISkin skin { get => current ?? builtin; set => current = value; }

		struct Frame { public Vector2 origin; public Vector2 cursor; public float width; public bool horizontal; }
		static readonly Stack<Frame> frames = new Stack<Frame>();
		static Frame top;
		static string nextName, focused;
		static bool selectAll;
		internal static readonly List<string> drawn = new List<string>();
		internal static List<string> screen = new List<string>();
		internal static Vector2? click;
		internal static string typed = "";

		internal static void BeginFrame()
		{
			frames.Clear();
			top = new Frame { width = Screen.width };
			drawn.Clear();
			matrix = Matrix4x4.identity;
			enabled = true;
			color = Color.white;
		}

		internal static void Reset()
		{
			focused = nextName = null;
			selectAll = false;
			screen = new List<string>();
			click = null;
			typed = "";
			skin = null;
		}

		internal static void EndFrame()
		{
			screen = drawn.ToList();
			click = null;
			typed = "";
		}

		static Rect ToScreen(Rect r)
		{
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(top.origin.x + r.x, top.origin.y + r.y, 0));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(top.origin.x + r.xMax, top.origin.y + r.yMax, 0));
			return new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
		}

		static string Text(string text, Texture image) => text != null && text.Length > 0 ? text : image != null ? "[" + image.name + "]" : "";

		static bool Draw(string kind, Rect r, string text, bool clickable)
		{
			var s = ToScreen(r);
			string name = nextName;
			nextName = null;
			drawn.Add(kind + " \"" + (text ?? "").Replace("\n", "\\n") + "\" " + s);
			if (!clickable || !enabled || click == null || !s.Contains(click.Value)) return false;
			click = null;
			if (kind == "TextField") { focused = name ?? kind + s; selectAll = true; }
			return true;
		}

		public static void Box(Rect position, string text) => Draw("Box", position, text, false);
		/// <summary>
		/// The style is ignored here, while Unity draws the box with it.
		/// </summary>
		public static void Box(Rect position, string text, GUIStyle style) => Draw("Box", position, text, false);
		public static void Box(Rect position, Texture image, GUIStyle style) => Draw("Box", position, Text(null, image), false);
		public static void Box(Rect position, GUIContent content) => Draw("Box", position, Text(content.text, content.image), false);
		public static void Label(Rect position, string text) => Draw("Label", position, text, false);
		public static void Label(Rect position, string text, GUIStyle style) => Draw("Label", position, text, false);
		public static bool Button(Rect position, string text) => Draw("Button", position, text, true);
		public static bool Button(Rect position, string text, GUIStyle style) => Draw(style?.name == "disabledbutton" || style?.name == "disabledshortbutton" ? "DisabledButton" : "Button", position, text, true);
		public static bool Toggle(Rect position, bool value, string text) => Draw(value ? "Toggle[x]" : "Toggle[ ]", position, text, true) ? !value : value;
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) =>
			Draw(value ? "Toggle[x]" : "Toggle[ ]", position, text.Length > 0 ? text : style?.name, true) ? !value : value;

		public static string TextField(Rect position, string text, int maxLength)
		{
			string name = nextName;
			var s = ToScreen(position);
			Draw("TextField", position, text, true);
			if (focused != null && focused == (name ?? "TextField" + s) && typed.Length > 0)
			{
				foreach (char c in typed)
				{
					if (selectAll) { text = ""; selectAll = false; }
					if (c == '\b') { if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
					else text += c;
				}
				if (text.Length > maxLength) text = text.Substring(0, maxLength);
				drawn[drawn.Count - 1] = "TextField \"" + text + "\" " + s;
			}
			return text;
		}

		public static void SetNextControlName(string name) => nextName = name;
		public static void FocusControl(string name) { if (focused != name) selectAll = true; focused = name; }
		/// <summary>
		/// Window order and focus are ignored in this stub, whereas Unity changes which window is
		/// drawn on top and receives input.
		/// </summary>
		public static void BringWindowToFront(int windowID) { }
		public static void FocusWindow(int windowID) { }

		static void Push(Vector2 origin, float width) { frames.Push(top); top = new Frame { origin = origin, width = width }; }
		static void Pop() { if (frames.Count > 0) top = frames.Pop(); }

		public static void BeginGroup(Rect position) => BeginGroup(position, "", null);
		public static void BeginGroup(Rect position, string text, GUIStyle style)
		{
			if (text.Length > 0) Draw("Box", position, text, false);
			Push(new Vector2(top.origin.x + position.x, top.origin.y + position.y), position.width);
		}
		public static void EndGroup() => Pop();

		/// <summary>
		/// This stub returns the scroll position unchanged and clips nothing, where Unity draws
		/// scrollbars, lets the user move them and clips the view to position.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			Push(new Vector2(top.origin.x + position.x - scrollPosition.x, top.origin.y + position.y - scrollPosition.y), viewRect.width);
			return scrollPosition;
		}
		public static void EndScrollView() => Pop();

		// Windows are placed on the screen through GUI.matrix; enclosing groups don't move them.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) => Window(id, clientRect, func, text, null);
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
		{
			var saved = top;
			top = new Frame();
			Draw("Window", clientRect, style?.name ?? text, false);
			Push(new Vector2(clientRect.x, clientRect.y), clientRect.width);
			int depth = frames.Count;
			func(id);
			while (frames.Count >= depth) Pop();
			top = saved;
			return clientRect;
		}

		// GUILayout: a cursor that flows down, or across inside BeginHorizontal.
		internal static Rect Next(float width, float height)
		{
			float w = top.horizontal ? width : Math.Max(top.width - top.cursor.x, width);
			var r = new Rect(top.cursor.x, top.cursor.y, w, height);
			if (top.horizontal) top.cursor.x += w; else top.cursor.y += height;
			return r;
		}
		internal static void BeginLayout(Rect area, bool horizontal, bool absolute)
		{
			var r = absolute ? area : Next(area.width, area.height);
			Push(new Vector2(top.origin.x + r.x, top.origin.y + r.y), r.width);
			top.horizontal = horizontal;
		}
		internal static void EndLayout(bool advance)
		{
			var inner = top;
			Pop();
			if (advance && inner.horizontal) top.cursor.y += 20;
		}
		/// <summary>
		/// Every layout control here takes a fixed height of 20 and a width of 100, or the rest of
		/// the row when the layout is vertical and that is wider, whereas Unity sizes controls from
		/// their content and style.
		/// </summary>
		internal static bool LayoutDraw(string kind, string text, float width, bool clickable) => Draw(kind, Next(width, 20), text, clickable);
	}

	public static class GUILayout
	{
		public static void Label(string text) => GUI.LayoutDraw("Label", text, 100, false);
		public static bool Toggle(bool value, string text) => GUI.LayoutDraw(value ? "Toggle[x]" : "Toggle[ ]", text, 100, true) ? !value : value;
		public static int SelectionGrid(int selected, string[] texts, int xCount)
		{
			GUI.BeginLayout(new Rect(0, 0, 100 * xCount, 20 * ((texts.Length + xCount - 1) / Math.Max(xCount, 1))), false, false);
			for (int i = 0; i < texts.Length; i++)
			{
				var r = new Rect(100 * (i % xCount), 20 * (i / xCount), 100, 20);
				if (GUI.Toggle(r, i == selected, texts[i])) selected = i;
			}
			GUI.EndLayout(false);
			return selected;
		}
		public static void BeginArea(Rect screenRect) => GUI.BeginLayout(screenRect, false, true);
		public static void EndArea() => GUI.EndLayout(false);
		public static void BeginHorizontal(GUIStyle style) { GUI.BeginLayout(GUI.Next(0, 0), true, true); }
		public static void EndHorizontal() => GUI.EndLayout(true);
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text) => GUI.Window(id, screenRect, func, text);
	}
}
