// A plain stand-in for the Unity engine's GameObject, not the real thing.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool asset, keep;
		Transform t;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			t = (Transform)Attach(typeof(Transform));
			t.awoken = true;
			Engine.objects.Add(this);
		}

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy {
			get { return activeSelf && (t.par == null || t.par.gameObject.activeInHierarchy); }
		}
		// A prefab asset, or a child of one: not live.
		internal bool IsAsset { get { return asset || (t.par != null && t.par.gameObject.IsAsset); } }
		internal bool IsLive { get { return !destroyed && !IsAsset; } }

		internal static GameObject Of(Object o) {
			Component c = o as Component;
			return c != null ? c.gameObject : o as GameObject;
		}

		public void SetActive(bool value) {
			bool was = activeInHierarchy;
			activeSelf = value;
			Changed(was);
		}

		// Unity 4: sets the state on this object and all its children.
		public void SetActiveRecursively(bool value) {
			bool was = activeInHierarchy;
			foreach (GameObject g in Tree()) g.activeSelf = value;
			Changed(was);
		}

		void Changed(bool was) {
			bool now = activeInHierarchy;
			if (was && !now) {
				Engine.StopCoroutinesIn(this);
				foreach (GameObject g in Tree()) foreach (Component c in g.components.ToArray()) if (c.awoken && !c.destroyed) Engine.Message(c, "OnDisable", null, false);
			}
			if (!was && now) Engine.Wake(this);
		}

		// This object and all its descendants, parents first.
		internal List<GameObject> Tree() {
			List<GameObject> r = new List<GameObject>();
			r.Add(this);
			for (int i = 0; i < r.Count; i++) {
				foreach (Transform k in r[i].t.kids) r.Add(k.gameObject);
			}
			return r;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type) {
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type req in rc.types) {
					if (Find(req) == null) AddComponent(req);
				}
			}
			Component c = Attach(type);
			if (IsLive && activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		// Creates the component (field initializers run) and sets its gameObject; no messages.
		internal Component Attach(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.go = this;
			components.Add(c);
			return c;
		}

		Component Find(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) if (c is T) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>() {
			List<T> r = new List<T>();
			foreach (Component c in components) if (c is T) r.Add((T)(object)c);
			return r.ToArray();
		}

		// Active objects only, this one first.
		public T GetComponentInChildren<T>() {
			if (!activeInHierarchy) return default(T);
			T r = GetComponent<T>();
			if (r != null) return r;
			foreach (Transform k in t.kids) {
				r = k.gameObject.GetComponentInChildren<T>();
				if (r != null) return r;
			}
			return default(T);
		}

		// This object and all descendants, inactive ones included.
		public T[] GetComponentsInChildren<T>() {
			// Unity's GetComponentsInChildren<T>() without an includeInactive argument leaves out
			// objects that are not active in the hierarchy. Here Tree() walks every descendant, so
			// components on inactive children are returned too.
			List<T> r = new List<T>();
			foreach (GameObject g in Tree()) r.AddRange(g.GetComponents<T>());
			return r.ToArray();
		}

		public Animation animation { get { return GetComponent<Animation>(); } }

		public void SendMessage(string methodName) { Send(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Send(methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true, options); }

		// Calls every matching method on the object's MonoBehaviours (disabled ones too).
		internal void Send(string methodName, object value, bool hasArg, SendMessageOptions options) {
			bool found = false;
			if (IsLive && activeInHierarchy) {
				foreach (Component c in components.ToArray()) {
					if (c is MonoBehaviour && !c.destroyed && Engine.Message(c, methodName, value, hasArg)) found = true;
				}
			}
			if (!found && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}
	}
}
