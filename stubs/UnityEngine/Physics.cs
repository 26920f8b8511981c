// A plain stand-in for the Unity engine's physics, not the real thing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	[System.Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider;
	}

	public class ControllerColliderHit
	{
		public Collider collider;
		public GameObject gameObject;
		public Vector3 point, normal;
	}

	// An axis-aligned box around transform.position + center; rotation and scale are ignored.
	public abstract class Collider : Component
	{
		public bool isTrigger;
		public Vector3 center;

		internal abstract Vector3 Size { get; }
		internal Bounds Box { get { return new Bounds(transform.position + center, Size); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1, 1, 1);
		internal override Vector3 Size { get { return size; } }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override Vector3 Size { get { return new Vector3(2 * radius, 2 * radius, 2 * radius); } }
	}

	public class CharacterController : Collider
	{
		public float radius = 0.5f, height = 2f;
		[System.NonSerialized] bool grounded;

		internal override Vector3 Size { get { return new Vector3(2 * radius, Mathf.Max(height, 2 * radius), 2 * radius); } }

		// True when the last Move was stopped going down.
		public bool isGrounded { get { return grounded; } }

		// Moves along x, then y, then z, each stopping at the first face of a solid collider in the way
		// (not this object's or its children's). A collider it already overlaps doesn't hold it.
		public CollisionFlags Move(Vector3 motion)
		{
			// There is no slope limit, step offset or skin width, unlike Unity's controller, so a
			// ledge of any height stops the sideways move.
			const float Eps = 0.01f;
			var solids = new List<Bounds>();
			var owners = new List<Collider>();
			foreach (Collider c in Object.FindLive<Collider>())
				if (!c.isTrigger && !Physics.IsUnder(c.transform, transform)) { solids.Add(c.Box); owners.Add(c); }
			CollisionFlags flags = CollisionFlags.None;
			var hits = new List<ControllerColliderHit>();
			Vector3 pos = transform.position;
			grounded = false;
			for (int ax = 0; ax < 3; ax++)
			{
				float d = Physics.Get(motion, ax);
				if (d == 0) continue;
				Bounds me = new Bounds(pos + center, Size);
				float allowed = System.Math.Abs(d);
				var stoppers = new List<int>();
				for (int i = 0; i < solids.Count; i++)
				{
					Bounds b = solids[i];
					if (!Physics.Overlaps(me, b, ax, Eps)) continue;
					float gap = d > 0 ? Physics.Get(b.min, ax) - Physics.Get(me.max, ax) : Physics.Get(me.min, ax) - Physics.Get(b.max, ax);
					if (gap < -Eps || gap > allowed + Eps) continue;
					gap = Mathf.Max(gap, 0f);
					if (gap < allowed - 1e-4f) { allowed = gap; stoppers.Clear(); }
					if (gap <= allowed + 1e-4f) stoppers.Add(i);
				}
				Physics.Set(ref pos, ax, Physics.Get(pos, ax) + (d > 0 ? allowed : -allowed));
				if (stoppers.Count == 0 || allowed >= System.Math.Abs(d)) continue;
				flags |= ax != 1 ? CollisionFlags.Sides : d < 0 ? CollisionFlags.Below : CollisionFlags.Above;
				if (ax == 1 && d < 0) grounded = true;
				foreach (int i in stoppers)
				{
					Vector3 normal = Vector3.zero, point = pos + center;
					Physics.Set(ref normal, ax, d > 0 ? -1 : 1);
					Physics.Set(ref point, ax, Physics.Get(point, ax) + Physics.Get(Size, ax) * (d > 0 ? 0.5f : -0.5f));
					hits.Add(new ControllerColliderHit { collider = owners[i], gameObject = owners[i].gameObject, point = point, normal = normal });
				}
			}
			transform.position = pos;
			foreach (ControllerColliderHit h in hits)
				gameObject.SendMessage("OnControllerColliderHit", h, SendMessageOptions.DontRequireReceiver);
			return flags;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float drag, mass = 1f;
		public bool isKinematic, useGravity = true;
		[System.NonSerialized] Vector3 accel, kick;
		[System.NonSerialized] float spin;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }

		// Taken into the velocity at the next physics step.
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (mode == ForceMode.Force) accel += force / mass;
			else if (mode == ForceMode.Acceleration) accel += force;
			else if (mode == ForceMode.Impulse) kick += force / mass;
			else kick += force;
		}

		// Only the z part counts: it spins the body in the 2D plane.
		public void AddTorque(Vector3 torque) { spin += torque.z / mass; }

		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				Vector3 a = useGravity ? accel + Physics.gravity : accel;
				velocity = (velocity + kick + a * dt) * Mathf.Max(0f, 1f - drag * dt);
				angularVelocity.z += spin * dt;
				// Nothing here stops the body at colliders. Unity's solver pushes overlapping
				// bodies apart, but this only moves the body by its velocity, and Step merely
				// reports the overlap.
				transform.position += velocity * dt;
				if (angularVelocity.z != 0)
				{
					Vector3 e = transform.eulerAngles;
					e.z += angularVelocity.z * dt / Mathf.Deg2Rad;
					transform.eulerAngles = e;
				}
			}
			accel = kick = Vector3.zero;
			spin = 0;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		struct Pair : System.IEquatable<Pair>
		{
			public Collider a, b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
			public bool Equals(Pair o) { return (object)a == (object)o.a && (object)b == (object)o.b; }
			public override int GetHashCode()
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a) * 31 + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b);
			}
		}

		static HashSet<Pair> triggerPairs = new HashSet<Pair>(), touchPairs = new HashSet<Pair>();

		internal static void ResetStatics()
		{
			triggerPairs.Clear();
			touchPairs.Clear();
			gravity = new Vector3(0, -9.81f, 0);
		}

		internal static float Get(Vector3 v, int ax) { return ax == 0 ? v.x : ax == 1 ? v.y : v.z; }

		internal static void Set(ref Vector3 v, int ax, float f)
		{
			if (ax == 0) v.x = f; else if (ax == 1) v.y = f; else v.z = f;
		}

		// Overlap on every axis but skip, by more than eps.
		internal static bool Overlaps(Bounds a, Bounds b, int skip, float eps)
		{
			for (int ax = 0; ax < 3; ax++)
				if (ax != skip && (Get(a.min, ax) >= Get(b.max, ax) - eps || Get(a.max, ax) <= Get(b.min, ax) + eps)) return false;
			return true;
		}

		// t is root or below it.
		internal static bool IsUnder(Transform t, Transform root)
		{
			for (; (object)t != null; t = t.parent)
				if ((object)t == (object)root) return true;
			return false;
		}

		static bool HasBody(Transform t)
		{
			for (; (object)t != null; t = t.parent)
				if (t.GetComponent<Rigidbody>() != null || t.GetComponent<CharacterController>() != null) return true;
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		// The nearest solid collider on the mask that the ray enters within distance; one around the
		// origin is not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir.magnitude == 0) return false;
			bool found = false;
			foreach (Collider c in Object.FindLive<Collider>())
			{
				// Triggers are always skipped here, while Unity's Raycast hits trigger colliders
				// by default.
				if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.Box;
				double near = double.NegativeInfinity, far = double.PositiveInfinity;
				for (int ax = 0; ax < 3 && near <= far; ax++)
				{
					double o = Get(origin, ax), v = Get(dir, ax), lo = Get(b.min, ax), hi = Get(b.max, ax);
					if (System.Math.Abs(v) < 1e-9) { if (o < lo || o > hi) near = double.PositiveInfinity; continue; }
					double t1 = (lo - o) / v, t2 = (hi - o) / v;
					near = System.Math.Max(near, System.Math.Min(t1, t2));
					far = System.Math.Min(far, System.Math.Max(t1, t2));
				}
				if (near > far || near < 0 || near > distance || (found && near >= hitInfo.distance)) continue;
				found = true;
				hitInfo.collider = c;
				hitInfo.distance = (float)near;
				hitInfo.point = origin + dir * (float)near;
			}
			return found;
		}

		// Every collider, triggers too, whose box comes within radius of position.
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			var result = new List<Collider>();
			foreach (Collider c in Object.FindLive<Collider>())
			{
				Bounds b = c.Box;
				double sq = 0;
				for (int ax = 0; ax < 3; ax++)
				{
					float p = Get(position, ax), q = Mathf.Clamp(p, Get(b.min, ax), Get(b.max, ax));
					sq += (p - q) * (p - q);
				}
				if (sq <= (double)radius * radius) result.Add(c);
			}
			return result.ToArray();
		}

		// After FixedUpdate: moves the bodies, then reports new touches and trigger overlaps.
		internal static void Step()
		{
			foreach (Rigidbody rb in Object.FindLive<Rigidbody>()) rb.Integrate(Time.fixedDeltaTime);
			List<Collider> all = Object.FindLive<Collider>();
			int n = all.Count;
			var box = new Bounds[n];
			var bodied = new bool[n];
			for (int i = 0; i < n; i++) { box[i] = all[i].Box; bodied[i] = HasBody(all[i].transform); }
			var sends = new List<(GameObject to, string name, object arg)>();

			// A non-kinematic body's solid collider starting to overlap another solid one.
			var touching = new HashSet<Pair>();
			for (int i = 0; i < n; i++)
			{
				// Only a Rigidbody on the collider's own object counts here; Unity also treats
				// colliders on children of a body as part of that body.
				Rigidbody rb = all[i].GetComponent<Rigidbody>();
				if (rb == null || rb.isKinematic || all[i].isTrigger) continue;
				for (int j = 0; j < n; j++)
				{
					if (all[j].isTrigger || Related(all[i], all[j]) || !Overlaps(box[i], box[j], -1, 0)) continue;
					var p = new Pair(all[i], all[j]);
					touching.Add(p);
					// Only the object of the non-kinematic body gets the message, so a static or
					// kinematic partner gets none, and OnCollisionStay and OnCollisionExit are
					// never sent. Unity sends enter, stay and exit to both objects of the pair.
					if (!touchPairs.Contains(p)) sends.Add((all[i].gameObject, "OnCollisionEnter", new Collision { gameObject = all[j].gameObject, collider = all[j] }));
				}
			}
			touchPairs = touching;

			// Pairs with a trigger on one side and a body (on the object or a parent) on one side.
			var now = new HashSet<Pair>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					Collider a = all[i], b = all[j];
					if (!(a.isTrigger || b.isTrigger) || !(bodied[i] || bodied[j]) || Related(a, b) || !Overlaps(box[i], box[j], -1, 0)) continue;
					bool was = triggerPairs.Remove(new Pair(a, b)) | triggerPairs.Remove(new Pair(b, a));
					now.Add(new Pair(a, b));
					string m = was ? "OnTriggerStay" : "OnTriggerEnter";
					sends.Add((a.gameObject, m, b));
					sends.Add((b.gameObject, m, a));
				}
			// Pairs left over stopped overlapping; those with a collider gone just drop out.
			var live = new HashSet<object>(all, ReferenceEqualityComparer.Instance);
			foreach (Pair p in triggerPairs)
				if (live.Contains(p.a) && live.Contains(p.b))
				{
					sends.Add((p.a.gameObject, "OnTriggerExit", p.b));
					sends.Add((p.b.gameObject, "OnTriggerExit", p.a));
				}
			triggerPairs = now;

			foreach (var s in sends) s.to.SendMessage(s.name, s.arg, SendMessageOptions.DontRequireReceiver);
		}

		static bool Related(Collider a, Collider b) { return IsUnder(a.transform, b.transform) || IsUnder(b.transform, a.transform); }
	}
}
