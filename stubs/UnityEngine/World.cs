// Stand-in for the Unity engine's player loop: one world of objects, the frame order, lifecycle
// messages, coroutines, destruction at frame end and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class World
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float time)> doomed = new List<(Object, float)>();
		internal static bool building;
		internal static int frame;
		internal static object pendingLevel;

		internal static IEnumerable<GameObject> LiveObjects() =>
			all.ToList().Where(g => !g.destroyed && !g.IsAsset && g.activeInHierarchy);

		internal static IEnumerable<Component> Live(Type type) =>
			LiveObjects().SelectMany(g => g.components.ToList()).Where(c => type.IsInstanceOfType(c) && !c.destroyed);

		static IEnumerable<MonoBehaviour> Behaviours() =>
			Live(typeof(MonoBehaviour)).Cast<MonoBehaviour>().Where(b => b.awoken);

		internal static GameObject Find(string path)
		{
			bool rootOnly = path.StartsWith("/");
			var parts = path.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (var g in LiveObjects())
			{
				if (g.name != parts[0] || (rootOnly && g.transform.parent != null)) continue;
				if (parts.Length == 1) return g;
				var t = g.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		// Wakes every component of the object and its children that is not yet awake: Awake,
		// OnEnable and UnityScript's Main, once the object is live and active.
		internal static void Awaken(GameObject go)
		{
			if (building || go.destroyed || go.IsAsset || !go.activeInHierarchy) return;
			foreach (var t in go.transform.Walk().ToList())
			{
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (var c in t.gameObject.components.ToList())
				{
					if (c.awoken || c.destroyed) continue;
					c.awoken = true;
					if (c is AudioSource a && a.playOnAwake && a.clip != null && a.enabled) a.Play();
					if (!(c is MonoBehaviour b)) continue;
					Call(b, "Awake");
					if (b.enabled) Call(b, "OnEnable");
					Call(b, "Main");
				}
			}
		}

		internal static void ActiveChanged(GameObject go, bool wasActive, bool recurse = true)
		{
			if (building || go.IsAsset) return;
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			if (now) { Awaken(go); }
			foreach (var t in recurse ? go.transform.Walk() : new[] { go.transform })
				foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().ToList())
					if (b.awoken && b.enabled && (!now || b.gameObject.activeInHierarchy))
						Call(b, now ? "OnEnable" : "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour m && m.awoken && m.gameObject.activeInHierarchy)
				Call(m, m.enabled ? "OnEnable" : "OnDisable");
		}

		// Calls a parameterless message; one that returns IEnumerator runs as a coroutine.
		internal static void Call(MonoBehaviour b, string name)
		{
			var m = Messages.All(b.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return;
			var result = Invoke(m, b, null);
			if (result is IEnumerator e) StartCoroutine(b, e, name);
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
			{
				var m = Messages.Find(b.GetType(), name, hasValue);
				if (m == null) continue;
				received = true;
				var result = Invoke(m, b, m.GetParameters().Length == 1 ? new[] { value } : null);
				if (result is IEnumerator e) StartCoroutine(b, e, name);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, name = name };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		// A name stops only what was started by that name; a routine stops the coroutine running it.
		internal static void StopCoroutines(MonoBehaviour owner, string name, IEnumerator routine = null)
		{
			foreach (var c in coroutines.Where(c => c.owner == (object)owner && (routine == null ? c.name == name : c.stack.Contains(routine))).ToList())
				c.done = true;
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; break; }
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested && !(y is Coroutine)) { c.stack.Push(nested); continue; }
				c.waitingFor = y;
				c.yieldFrame = frame;
				if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, bool fixedPhase)
		{
			if (c.done || c.yieldFrame >= frame && !(c.waitingFor is WaitForFixedUpdate)) return false;
			if (c.owner.destroyed || c.owner.gameObject.destroyed) { c.done = true; return false; }
			// A coroutine whose object is inactive only waits here and resumes once the object is
			// active again, unlike Unity, which stops every coroutine of a GameObject when it is
			// deactivated.
			if (!c.owner.gameObject.activeInHierarchy) return false;
			switch (c.waitingFor)
			{
				case WaitForFixedUpdate _: return fixedPhase && c.yieldFrame < frame;
				case WaitForSeconds _: return !fixedPhase && Time.time >= c.waitUntil - 1e-5f;
				case Coroutine other: return !fixedPhase && other.done;
				case WWW www: return !fixedPhase && www.isDone;
				default: return !fixedPhase;
			}
		}

		static void RunCoroutines(bool fixedPhase)
		{
			foreach (var c in coroutines.ToList())
				if (Ready(c, fixedPhase)) Advance(c);
			coroutines.RemoveAll(c => c.done);
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (obj == null) return;
			doomed.Add((obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var t in go.transform.Walk().Reverse().ToList())
				{
					foreach (var c in t.gameObject.components.ToList()) DestroyNow(c);
					t.gameObject.destroyed = true;
					all.Remove(t.gameObject);
				}
				go.transform.parent?.children.Remove(go.transform);
				return;
			}
			// This stub sends OnDisable but never OnDestroy, unlike Unity, which also sends
			// OnDestroy to behaviours being destroyed on objects that have been active.
			if (obj is MonoBehaviour b && b.awoken && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
			obj.destroyed = true;
			if (obj is Component comp) comp.gameObject.components.Remove(comp);
		}

		internal static void DestroyAll()
		{
			foreach (var g in all.ToList()) DestroyNow(g);
			all.Clear();
			coroutines.Clear();
			doomed.Clear();
			pendingLevel = null;
			frame = 0;
		}

		// Start comes before a behaviour's first update, also for those that other Starts made.
		static void StartPending()
		{
			List<MonoBehaviour> pending;
			while ((pending = Behaviours().Where(b => !b.started && b.enabled).ToList()).Count > 0)
				foreach (var b in pending)
				{
					b.started = true;
					Call(b, "Start");
				}
		}

		// One frame: Start, FixedUpdate, physics, fixed-update coroutines, Update, coroutines,
		// LateUpdate, OnGUI, destroys, then a pending level load.
		internal static void Step()
		{
			frame++;
			Time.Advance();
			StartPending();
			if (Time.deltaTime > 0)
			{
				// FixedUpdate runs exactly once per frame whenever time advanced, whatever the
				// delta, unlike Unity, which runs it at a fixed timestep, zero or more times in
				// one frame.
				foreach (var b in Behaviours().Where(b => b.enabled && b.started).ToList()) Call(b, "FixedUpdate");
				Physics.Step(Time.deltaTime);
				RunCoroutines(true);
			}
			StartPending();
			foreach (var b in Behaviours().Where(b => b.enabled && b.started).ToList()) Call(b, "Update");
			RunCoroutines(false);
			foreach (var b in Behaviours().Where(b => b.enabled && b.started).ToList()) Call(b, "LateUpdate");
			foreach (ParticleEmitter e in Live(typeof(ParticleEmitter)).ToList()) e.Tick(Time.deltaTime);
			foreach (Animation a in Live(typeof(Animation)).ToList()) a.Tick(Time.deltaTime);
			foreach (Camera c in Live(typeof(Camera)).ToList()) c.Track();
			GUI.BeginFrame();
			// OnGUI is called once per frame here, unlike Unity, which calls it once or more per
			// frame, for layout, repaint and each input event.
			foreach (var b in Behaviours().Where(b => b.enabled).ToList()) { GUI.skin = null; Call(b, "OnGUI"); }
			GUI.EndFrame();
			Input.EndFrame();
			foreach (var d in doomed.Where(d => d.time <= Time.time + 1e-5f).ToList())
			{
				doomed.Remove(d);
				DestroyNow(d.obj);
			}
			if (pendingLevel != null)
			{
				var level = pendingLevel;
				pendingLevel = null;
				Host.Load(level);
			}
		}
	}

	// Instantiate: copies a hierarchy, its public fields, [Serializable] values and arrays deep,
	// references into the copy pointed at the copies.
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			var srcRoot = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool wasBuilding = World.building;
			World.building = true;
			GameObject root = null;
			foreach (var t in srcRoot.transform.Walk())
			{
				var src = t.gameObject;
				var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
				dst.selfActive = src.selfActive;
				map[src] = dst;
				map[src.transform] = dst.transform;
				if (root == null) root = dst;
				else dst.transform.parent = (Transform)map[t.parent];
				foreach (var c in src.components.Where(c => !(c is Transform)))
				{
					var dc = (Component)Activator.CreateInstance(c.GetType(), true);
					dc.go = dst;
					dst.components.Add(dc);
					map[c] = dc;
				}
			}
			Func<object, object> remap = null;
			remap = v => v is Object o && map.TryGetValue(o, out var m) ? m : v;
			foreach (var pair in map.ToList())
				if (pair.Key is Component sc)
				{
					var dc = (Component)pair.Value;
					dc.CopyFrom(sc, remap);
					if (!(sc is Transform)) CopyFields(sc, dc, remap);
				}
			foreach (var pair in map.ToList())
				if (pair.Key is Transform st) ((Transform)pair.Value).CopyFrom(st, remap);
			root.name = srcRoot.name + "(Clone)";
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			World.building = wasBuilding;
			World.Awaken(root);
			return (Object)map[original];
		}

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// Public fields are copied; engine components copy their own state in CopyFrom.
		static void CopyFields(object src, object dst, Func<object, object> remap)
		{
			// Only public fields are copied in this stub, unlike Unity's Instantiate, which also
			// copies private fields marked [SerializeField].
			for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
					if (f.IsPublic && !f.IsInitOnly && !f.IsLiteral)
						f.SetValue(dst, CopyValue(f.GetValue(src), remap, 0));
		}

		// As the engine's serializer does, a new component's empty serializable fields get values:
		// arrays empty, [Serializable] classes made with their public fields filled the same way.
		internal static void Fill(object target, int depth = 0)
		{
			for (var t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.GetValue(target) != null) continue;
					var ft = f.FieldType;
					if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (Serializable(ft) && depth < 6)
					{
						var ctor = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
						var value = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(ft);
						Fill(value, depth + 1);
						f.SetValue(target, value);
					}
				}
		}

		static bool Serializable(Type type) =>
			type.IsClass && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && !typeof(Object).IsAssignableFrom(type)
			&& type != typeof(string) && !(type.Namespace ?? "").StartsWith("System");

		internal static object CopyValue(object v, Func<object, object> remap, int depth)
		{
			if (v == null || v is string || depth > 8) return v;
			if (v is Object) return remap(v);
			if (v is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), remap, depth + 1), i);
				return copy;
			}
			var type = v.GetType();
			if (Serializable(type))
			{
				var copy = RuntimeHelpers.GetUninitializedObject(type);
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(v), remap, depth + 1));
				return copy;
			}
			return v;
		}
	}
}
