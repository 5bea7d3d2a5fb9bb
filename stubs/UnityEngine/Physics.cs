// Stand-in for the Unity engine's physics, plain: rigid bodies integrated each step, box and sphere
// colliders and the terrain's height field for ray casts and overlaps, trigger enter and exit, and
// bodies kept above the terrain by rigid contacts where their colliders touch it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider?.transform;
		public Rigidbody rigidbody => collider?.attachedRigidbody;
	}

	public class Rigidbody : Component
	{
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic;
		public RigidbodyInterpolation interpolation;
		public Vector3 velocity, angularVelocity, centerOfMass;
		Vector3 force, torque;
		internal bool grounded;

		Vector3 WorldCenter => transform.TransformPoint(centerOfMass);
		/// <summary>
		/// One scalar stands in for the whole inertia tensor, unlike Unity, which keeps a value for
		/// each principal axis. For a unit cube of mass 1 it gives 3/18 ≈ 0.167, which matches the
		/// cube's value. A 2×1×1 box gets (4+1+1)/18 ≈ 0.333 about every axis, where Unity would
		/// use about 0.167 around the long axis and 0.417 around the others. Without a box the
		/// result is mass × 0.4, so a sphere's radius is ignored.
		/// </summary>
		float Inertia
		{
			get
			{
				var b = GetComponent<BoxCollider>();
				if (b == null) return mass * 0.4f;
				var s = Vector3.Scale(b.size, transform.lossyScale);
				return Math.Max(mass * (s.x * s.x + s.y * s.y + s.z * s.z) / 18f, 1e-3f);
			}
		}

		public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
		public void AddForce(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: force += f; break;
				case ForceMode.Acceleration: force += f * mass; break;
				case ForceMode.Impulse: velocity += f / mass; break;
				default: velocity += f; break;
			}
		}
		public void AddTorque(Vector3 t) => AddTorque(t, ForceMode.Force);
		public void AddTorque(Vector3 t, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: torque += t; break;
				case ForceMode.Acceleration: torque += t * Inertia; break;
				case ForceMode.Impulse: angularVelocity += t / Inertia; break;
				default: angularVelocity += t; break;
			}
		}
		public void AddRelativeTorque(Vector3 t) => AddTorque(transform.TransformDirection(t));
		public void AddRelativeTorque(Vector3 t, ForceMode mode) => AddTorque(transform.TransformDirection(t), mode);
		public void AddForceAtPosition(Vector3 f, Vector3 position) => AddForceAtPosition(f, position, ForceMode.Force);
		public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode)
		{
			AddForce(f, mode);
			AddTorque(Vector3.Cross(position - WorldCenter, f), mode);
		}
		// Falls off linearly with distance; the push comes from below the centre by upwardsModifier.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			var p = WorldCenter;
			float dist = Vector3.Distance(p, explosionPosition);
			if (explosionRadius > 0 && dist > explosionRadius) return;
			var dir = (p - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
			AddForce(dir * explosionForce * (explosionRadius > 0 ? 1 - dist / explosionRadius : 1), mode);
		}
		public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angularVelocity, worldPoint - WorldCenter);

		internal void Accelerate(float dt)
		{
			if (isKinematic) { force = torque = Vector3.zero; return; }
			velocity += (force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
			velocity *= Math.Max(0, 1 - drag * dt);
			angularVelocity += torque / Inertia * dt;
			angularVelocity *= Math.Max(0, 1 - angularDrag * dt);
			force = torque = Vector3.zero;
		}

		internal void Move(float dt)
		{
			if (isKinematic) return;
			var center = WorldCenter;
			float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (angle > 1e-6f)
			{
				var turn = Quaternion.AngleAxis(angle, angularVelocity);
				transform.rotation = turn * transform.rotation;
				transform.position += center - WorldCenter;
			}
			transform.position += velocity * dt;
		}

		// A rigid contact at a touching point: the impulse that stops the point moving into the
		// surface, and friction (0.6, the engine's default material) against its sliding; both
		// also turn the body.
		internal void Stop(Vector3 point, Vector3 normal)
		{
			var r = point - WorldCenter;
			float into = Vector3.Dot(GetPointVelocity(point), normal);
			if (into >= 0) return;
			float impulse = Push(r, normal, -into, float.MaxValue);
			var moving = GetPointVelocity(point);
			var slide = moving - normal * Vector3.Dot(moving, normal);
			if (slide.sqrMagnitude > 1e-8f) Push(r, -slide.normalized, slide.magnitude, 0.6f * impulse);
		}

		// The impulse along dir at r from the centre of mass that changes the point's speed along
		// dir by speed, at most max.
		float Push(Vector3 r, Vector3 dir, float speed, float max)
		{
			var turn = Vector3.Cross(r, dir) / Inertia;
			float impulse = Math.Min(max, speed / (1 / mass + Vector3.Dot(Vector3.Cross(turn, r), dir)));
			velocity += dir * (impulse / mass);
			angularVelocity += turn * impulse;
			return impulse;
		}

		internal override void CopyFrom(Component source, Func<object, object> map)
		{
			var s = (Rigidbody)source;
			mass = s.mass; drag = s.drag; angularDrag = s.angularDrag; useGravity = s.useGravity; isKinematic = s.isKinematic;
			interpolation = s.interpolation; velocity = s.velocity; angularVelocity = s.angularVelocity; centerOfMass = s.centerOfMass;
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody
		{
			get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; }
		}
		public abstract Bounds bounds { get; }
		internal virtual Vector3 ClosestPoint(Vector3 p) => Vector3.Max(bounds.min, Vector3.Min(bounds.max, p));
		internal abstract bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit);
		internal override void CopyFrom(Component source, Func<object, object> map) { enabled = ((Collider)source).enabled; isTrigger = ((Collider)source).isTrigger; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal Vector3 Half => Vector3.Scale(size, transform.lossyScale) * 0.5f;
		internal Vector3 Center => transform.TransformPoint(center);
		internal override Vector3 ClosestPoint(Vector3 p)
		{
			var r = transform.rotation;
			Vector3 local = Quaternion.Inverse(r) * (p - Center), h = Half;
			return Center + r * Vector3.Max(-h, Vector3.Min(h, local));
		}
		public override Bounds bounds
		{
			get
			{
				var h = Half; var r = transform.rotation;
				Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
				var ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(transform.TransformPoint(center), ext * 2);
			}
		}
		// Slab test in the box's own frame.
		internal override bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			var inv = Quaternion.Inverse(transform.rotation);
			Vector3 o = inv * (origin - transform.TransformPoint(center)), d = inv * dir, h = Half;
			float tMin = 0, tMax = maxDistance; int axis = -1; float sign = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f) { if (Math.Abs(o[i]) > h[i]) return false; continue; }
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				float s = -1;
				if (t1 > t2) { (t1, t2) = (t2, t1); s = 1; }
				if (t1 > tMin) { tMin = t1; axis = i; sign = s; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			if (axis < 0) return false; // a ray from inside the box doesn't hit it
			var n = Vector3.zero;
			n[axis] = sign;
			hit = new RaycastHit { point = origin + dir * tMin, distance = tMin, normal = (transform.rotation * n).normalized, collider = this };
			return true;
		}
		internal override void CopyFrom(Component source, Func<object, object> map) { base.CopyFrom(source, map); center = ((BoxCollider)source).center; size = ((BoxCollider)source).size; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal Vector3 Center => transform.TransformPoint(center);
		internal override Vector3 ClosestPoint(Vector3 p)
		{
			var d = p - Center;
			return d.magnitude <= WorldRadius ? p : Center + d.normalized * WorldRadius;
		}
		internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2);
		internal override bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			Vector3 c = transform.TransformPoint(center), m = origin - c;
			float r = WorldRadius, b = Vector3.Dot(m, dir), q = m.sqrMagnitude - r * r;
			if (q <= 0 || b > 0) return false; // from inside, or pointing away
			float disc = b * b - q;
			if (disc < 0) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t > maxDistance) return false;
			var p = origin + dir * t;
			hit = new RaycastHit { point = p, distance = t, normal = (p - c).normalized, collider = this };
			return true;
		}
		internal override void CopyFrom(Component source, Func<object, object> map) { base.CopyFrom(source, map); center = ((SphereCollider)source).center; radius = ((SphereCollider)source).radius; }
	}

	public class TerrainCollider : Collider
	{
		Terrain Terrain => GetComponent<Terrain>();
		public override Bounds bounds
		{
			get { var s = Terrain.terrainData.size; return new Bounds(transform.position + s * 0.5f, s); }
		}
		// Marches along the ray in steps under a metre, then refines the crossing.
		internal override bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			var terrain = Terrain;
			var b = bounds;
			float reach = Math.Min(maxDistance, (b.size.magnitude + (origin - b.center).magnitude) * 2);
			float step = 0.25f, prev = 0;
			for (float t = 0; t <= reach; t += step)
			{
				var p = origin + dir * t;
				if (!terrain.Inside(p)) { prev = t; continue; }
				if (p.y <= terrain.SampleHeight(p) + transform.position.y)
				{
					float lo = prev, hi = t;
					for (int i = 0; i < 12; i++)
					{
						float mid = (lo + hi) / 2; var q = origin + dir * mid;
						if (q.y <= terrain.SampleHeight(q) + transform.position.y) hi = mid; else lo = mid;
					}
					var at = origin + dir * hi;
					hit = new RaycastHit { point = at, distance = hi, normal = terrain.Normal(at), collider = this };
					return true;
				}
				prev = t;
			}
			return false;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = ~0;
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static IEnumerable<Collider> Colliders(int mask) =>
			World.Live(typeof(Collider)).Cast<Collider>().Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0);

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) => Raycast(origin, direction, out _, distance, DefaultRaycastLayers);
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) => Raycast(origin, direction, out _, distance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) => Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default;
			var dir = direction.normalized;
			if (dir.sqrMagnitude < 1e-9f) return false;
			bool any = false;
			foreach (var c in Colliders(layerMask))
				if (c.Raycast(origin, dir, distance, out var h) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
			return any;
		}
		public static bool Linecast(Vector3 start, Vector3 end) => Linecast(start, end, out _, DefaultRaycastLayers);
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) => Linecast(start, end, out _, layerMask);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) =>
			Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

		public static Collider[] OverlapSphere(Vector3 position, float radius) => OverlapSphere(position, radius, AllLayers);
		/// <summary>
		/// Terrain colliders are never returned here, unlike Unity, whose OverlapSphere includes
		/// them when the sphere reaches the ground.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
			Colliders(layerMask).Where(c => !(c is TerrainCollider) && (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();

		// Spheres against the other's closest point; boxes by separating axes.
		static bool Intersect(Collider a, Collider b)
		{
			if (a is SphereCollider s) return (b.ClosestPoint(s.Center) - s.Center).sqrMagnitude <= s.WorldRadius * s.WorldRadius;
			if (b is SphereCollider) return Intersect(b, a);
			if (!(a is BoxCollider x) || !(b is BoxCollider y)) return true;
			Vector3[] ax = Axes(x), bx = Axes(y);
			var t = y.Center - x.Center;
			var axes = ax.Concat(bx).Concat(ax.SelectMany(u => bx.Select(v => Vector3.Cross(u, v))));
			foreach (var l in axes)
			{
				if (l.sqrMagnitude < 1e-8f) continue;
				float ra = ax.Sum(u => Math.Abs(Vector3.Dot(u, l))), rb = bx.Sum(v => Math.Abs(Vector3.Dot(v, l)));
				if (Math.Abs(Vector3.Dot(t, l)) > ra + rb) return false;
			}
			return true;
		}

		static Vector3[] Axes(BoxCollider b)
		{
			var r = b.transform.rotation; var h = b.Half;
			return new[] { r * new Vector3(h.x, 0, 0), r * new Vector3(0, h.y, 0), r * new Vector3(0, 0, h.z) };
		}

		static bool Overlap(Bounds a, Bounds b) =>
			a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;

		internal static void Reset() => touching.Clear();

		/// <summary>
		/// Solid colliders never push each other in this stub. Below, only pairs with a trigger are
		/// gathered, and only the terrain stops a body. In Unity, two solid colliders collide
		/// whenever at least one of them has a rigidbody.
		/// </summary>
		internal static void Step(float dt)
		{
			var bodies = World.Live(typeof(Rigidbody)).Cast<Rigidbody>().ToList();
			var terrain = Terrain.activeTerrain;
			foreach (var body in bodies)
			{
				body.Accelerate(dt);
				bool onTerrain = terrain != null && !body.isKinematic;
				if (onTerrain) KeepAbove(body, terrain);
				body.Move(dt);
				if (onTerrain) KeepAbove(body, terrain);
			}
			var colliders = World.Live(typeof(Collider)).Cast<Collider>().Where(c => c.enabled && !(c is TerrainCollider)).ToList();
			var now = new HashSet<(Collider, Collider)>();
			foreach (var a in colliders)
			{
				var ra = a.attachedRigidbody;
				if (ra == null) continue;
				var ba = a.bounds;
				foreach (var b in colliders)
				{
					if (a == b || !(a.isTrigger || b.isTrigger) || b.attachedRigidbody == ra) continue;
					if (b.attachedRigidbody != null && b.GetHashCode() < a.GetHashCode() && now.Contains((b, a))) continue;
					if (Overlap(ba, b.bounds) && Intersect(a, b)) now.Add((a, b));
				}
			}
			// Only enter and exit are sent. Unity also sends OnTriggerStay on each step that the
			// pair keeps touching.
			foreach (var pair in now.Where(p => !touching.Contains(p) && !touching.Contains((p.Item2, p.Item1))).ToList())
				Notify("OnTriggerEnter", pair);
			foreach (var pair in touching.Where(p => !now.Contains(p) && !now.Contains((p.Item2, p.Item1))).ToList())
				if (pair.Item1 && pair.Item2) Notify("OnTriggerExit", pair);
			touching.Clear();
			foreach (var p in now) touching.Add(p);
		}

		static void Notify(string message, (Collider a, Collider b) pair)
		{
			var bodyObject = pair.a.attachedRigidbody.gameObject;
			World.Send(pair.a.gameObject, message, pair.b, true, SendMessageOptions.DontRequireReceiver);
			if (bodyObject != pair.a.gameObject) World.Send(bodyObject, message, pair.b, true, SendMessageOptions.DontRequireReceiver);
			// The object of b's attached body gets no message when it differs from b's own object.
			// Unity sends trigger messages to the objects of both colliders and to those of their
			// rigidbodies.
			if (pair.b && pair.a) World.Send(pair.b.gameObject, message, pair.a, true, SendMessageOptions.DontRequireReceiver);
		}

		// The body's own solid collider stays on the ground: the body is lifted out by its deepest
		// point under the ground, and each point on or under it takes a rigid contact there.
		static void KeepAbove(Rigidbody body, Terrain terrain)
		{
			var solid = body.GetComponent<Collider>();
			if (solid == null || solid.isTrigger || !terrain.Inside(body.transform.position)) return;
			float Gap(Vector3 p) => p.y - terrain.SampleHeight(p) - terrain.transform.position.y;
			var points = Points(solid);
			float gap = points.Min(Gap);
			var lift = new Vector3(0, Math.Max(0, -gap), 0);
			body.transform.position += lift;
			var touching = points.Select(p => p + lift).Where(p => Gap(p) < 1e-3f).ToList();
			if (touching.Count > 0)
			{
				for (int pass = 0; pass < 4; pass++)
					foreach (var p in touching) body.Stop(p, terrain.Normal(p));
				// OnCollisionEnter goes out here with no argument and only on touching the
				// terrain. Unity passes a Collision and also sends OnCollisionStay and
				// OnCollisionExit, neither of which is sent here.
				if (!body.grounded) World.Send(body.gameObject, "OnCollisionEnter", null, false, SendMessageOptions.DontRequireReceiver);
				body.grounded = true;
			}
			else if (gap > 0.05f) body.grounded = false;
		}

		// A box's corners, a sphere's lowest point, else the bottom of the bounds.
		static Vector3[] Points(Collider c)
		{
			if (c is BoxCollider box)
				return Enumerable.Range(0, 8).Select(i => box.transform.TransformPoint(box.center + Vector3.Scale(box.size * 0.5f,
					new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)))).ToArray();
			if (c is SphereCollider sphere) return new[] { sphere.Center - Vector3.up * sphere.WorldRadius };
			var b = c.bounds;
			return new[] { new Vector3(b.center.x, b.min.y, b.center.z) };
		}
	}

	public class TerrainData : Object
	{
		public Vector3 size = new Vector3(100, 10, 100);
		float[,] heights = new float[2, 2];
		public Texture2D[] alphamapTextures = new Texture2D[0];
		public Texture2D lightmap;
		// heights[y, x] in 0..1 of size.y, as the engine lays them out.
		public void SetHeights(int xBase, int yBase, float[,] values) => heights = (float[,])values.Clone();
		public float GetInterpolatedHeight(float x, float y)
		{
			int n = heights.GetLength(0) - 1, m = heights.GetLength(1) - 1;
			float fy = Mathf.Clamp01(y) * n, fx = Mathf.Clamp01(x) * m;
			int y0 = Math.Min((int)fy, n - 1), x0 = Math.Min((int)fx, m - 1);
			float ty = fy - y0, tx = fx - x0;
			float h = (heights[y0, x0] * (1 - tx) + heights[y0, x0 + 1] * tx) * (1 - ty) + (heights[y0 + 1, x0] * (1 - tx) + heights[y0 + 1, x0 + 1] * tx) * ty;
			return h * size.y;
		}
	}

	public class Terrain : Component
	{
		public TerrainData terrainData;
		public static Terrain activeTerrain => (Terrain)World.Live(typeof(Terrain)).FirstOrDefault();
		internal bool Inside(Vector3 p)
		{
			var o = transform.position; var s = terrainData.size;
			return p.x >= o.x && p.z >= o.z && p.x <= o.x + s.x && p.z <= o.z + s.z;
		}
		public float SampleHeight(Vector3 worldPosition)
		{
			var o = transform.position; var s = terrainData.size;
			return terrainData.GetInterpolatedHeight((worldPosition.x - o.x) / s.x, (worldPosition.z - o.z) / s.z);
		}
		internal Vector3 Normal(Vector3 p)
		{
			const float e = 0.25f;
			float hx = SampleHeight(p + new Vector3(e, 0, 0)) - SampleHeight(p - new Vector3(e, 0, 0));
			float hz = SampleHeight(p + new Vector3(0, 0, e)) - SampleHeight(p - new Vector3(0, 0, e));
			return new Vector3(-hx, 2 * e, -hz).normalized;
		}
		internal override void CopyFrom(Component source, Func<object, object> map) => terrainData = ((Terrain)source).terrainData;
	}
}
