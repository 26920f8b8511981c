// A plain stand-in for the Unity engine's Transform, not the real thing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	// World = parent.position + parent.rotation * (parent.localScale * localPosition), up the chain.
	public class Transform : Component, IEnumerable {
		[NonSerialized] internal Vector3 lp;
		[NonSerialized] internal Quaternion lr = Quaternion.identity;
		[NonSerialized] internal Vector3 ls = new Vector3(1, 1, 1);
		[NonSerialized] internal Transform par;
		[NonSerialized] internal readonly List<Transform> kids = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }

		public Vector3 position {
			get {
				Vector3 p = lp;
				for (Transform t = par; t != null; t = t.par) p = t.lr * new Vector3(t.ls.x * p.x, t.ls.y * p.y, t.ls.z * p.z) + t.lp;
				return p;
			}
			set { lp = par == null ? value : ToLocal(par, value); }
		}

		// A world point in t's own space (a zero scale leaves that axis as it is).
		static Vector3 ToLocal(Transform t, Vector3 w) {
			Vector3 v = Inverse(t.lr) * ((t.par == null ? w : ToLocal(t.par, w)) - t.lp);
			return new Vector3(t.ls.x == 0 ? v.x : v.x / t.ls.x, t.ls.y == 0 ? v.y : v.y / t.ls.y, t.ls.z == 0 ? v.z : v.z / t.ls.z);
		}

		public Quaternion rotation {
			get {
				Quaternion r = lr;
				for (Transform t = par; t != null; t = t.par) r = t.lr * r;
				return r;
			}
			set { lr = par == null ? value : Inverse(par.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Vector3 localEulerAngles {
			get { return lr.eulerAngles; }
			set { lr = Quaternion.Euler(value.x, value.y, value.z); }
		}

		// The local z axis in world space; setting it turns z onto the given direction.
		public Vector3 forward {
			get { return rotation * new Vector3(0, 0, 1); }
			set {
				Vector3 v = value.normalized;
				if (v.magnitude < 1e-6f) return;
				// Shortest turn from z to v; opposite directions turn half round y.
				Quaternion q = v.z < -0.99999f ? new Quaternion(0, 1, 0, 0) : new Quaternion(-v.y, v.x, 0, 1 + v.z);
				float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
				rotation = new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
			}
		}

		// Setting it keeps the world position and rotation; null makes this a root.
		public Transform parent {
			get { return par; }
			set {
				for (Transform t = value; t != null; t = t.par) if (t == this) return;
				Vector3 p = position;
				Quaternion r = rotation;
				if (par != null) par.kids.Remove(this);
				par = value;
				if (value != null) value.kids.Add(this);
				position = p;
				rotation = r;
			}
		}

		internal Transform Root { get { Transform t = this; while (t.par != null) t = t.par; return t; } }

		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int index) { return kids[index]; }

		// Over a copy, so children may be moved or destroyed while enumerating.
		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

		static Quaternion Inverse(Quaternion q) {
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}
	}
}
