// A plain stand-in for the Unity engine's player loop and scenes, not the real thing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	// Stand-in only: the host and the tests drive the game through this class.
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		static readonly List<KeyValuePair<string, bool>> loads = new List<KeyValuePair<string, bool>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly object[] none = new object[0];
		static int frame;

		// Errors logged since the last Reset (Debug.LogError and exceptions caught in game code).
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested { get; internal set; }
		public static string LoadedLevelName { get; private set; }

		// Drops every object at once (no messages) and all engine state.
		public static void Reset() {
			foreach (GameObject g in objects) {
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			doomed.Clear();
			loads.Clear();
			scenes.Clear();
			Errors.Clear();
			frame = 0;
			QuitRequested = false;
			LoadedLevelName = null;
			Application.targetFrameRate = -1;
			Time.Reset();
			Screen.Reset();
			Input.Reset();
			Physics.ResetStatics();
			Random.ResetStatics();
			GUILayout.ResetStatics();
		}

		// A prefab asset: not live, so its components get no messages until it is instantiated.
		public static GameObject CreatePrefab(string name) {
			GameObject g = new GameObject(name);
			g.asset = true;
			return g;
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		// One frame of 0.02 s: Start, FixedUpdate and physics, Update, coroutines, LateUpdate, OnGUI, end of frame.
		public static void Frame() {
			// Start, also for behaviours that appear during this phase.
			bool again = true;
			for (int pass = 0; again && pass < 100; pass++) {
				again = false;
				foreach (Behaviour b in Behaviours(false)) {
					if (b.started || !b.awoken || !Runs(b)) continue;
					b.started = true;
					again = true;
					Message(b, "Start", null, false);
				}
			}
			if (Time.timeScale > 0) {
				Broadcast("FixedUpdate");
				Guard(Physics.Step);
				Resume(c => c.wait == Coroutine.Wait.Fixed);
			}
			Broadcast("Update");
			// Coroutines waiting on null or on a WaitForSeconds that ran out (not those that yielded this frame).
			Resume(c => c.frame < frame && (c.wait == Coroutine.Wait.Frame
				|| c.wait == Coroutine.Wait.Seconds && Time.now >= c.until - 1e-5));
			Broadcast("LateUpdate");
			Guard(GUILayout.BeginFrame);
			Broadcast("OnGUI");
			Guard(GUILayout.EndFrame);
			// End of frame: coroutines, due destroys, pending scene loads, input flags, clocks.
			Resume(c => c.wait == Coroutine.Wait.EndOfFrame);
			DestroyDue();
			Load();
			Input.EndFrame();
			Time.now += Time.deltaTime;
			Time.realtime += 0.02;
			frame++;
		}

		static void Guard(Action a) {
			try { a(); }
			catch (Exception e) { LogException(e); }
		}

		static void LogException(Exception e) {
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// Behaviours on live, active objects (a snapshot).
		static List<Behaviour> Behaviours(bool startedOnly) {
			List<Behaviour> r = new List<Behaviour>();
			foreach (GameObject g in objects.ToArray()) {
				if (!g.IsLive || !g.activeInHierarchy) continue;
				foreach (Component c in g.components) {
					Behaviour b = c as Behaviour;
					if (b != null && (!startedOnly || b.started)) r.Add(b);
				}
			}
			return r;
		}

		static bool Runs(Behaviour b) { return b.isEnabled && !b.destroyed && b.go.IsLive && b.go.activeInHierarchy; }

		static void Broadcast(string message) {
			foreach (Behaviour b in Behaviours(true)) {
				if (Runs(b)) Message(b, message, null, false);
			}
		}

		// The methods of that name declared on the most-derived type that has any (public or not).
		static MethodInfo[] Declared(Type type, string name) {
			var key = (type, name);
			MethodInfo[] r;
			if (methods.TryGetValue(key, out r)) return r;
			r = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType) {
				List<MethodInfo> found = new List<MethodInfo>();
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && !m.IsGenericMethodDefinition) found.Add(m);
				}
				if (found.Count > 0) { r = found.ToArray(); break; }
			}
			methods[key] = r;
			return r;
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters) {
			foreach (MethodInfo m in Declared(type, name)) if (m.GetParameters().Length == parameters) return m;
			return null;
		}

		// Calls the message on one component; a null value reaches a parameterless method, a missing one
		// gives a one-parameter method its default. A returned IEnumerator runs as a coroutine.
		internal static bool Message(Component c, string name, object value, bool hasArg) {
			MethodInfo zero = null, one = null;
			foreach (MethodInfo m in Declared(c.GetType(), name)) {
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (zero == null) zero = m; }
				else if (ps.Length == 1 && one == null) {
					Type pt = ps[0].ParameterType;
					if (!hasArg || (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value))) one = m;
				}
			}
			MethodInfo call = hasArg ? (one ?? zero) : (zero ?? one);
			if (call == null) return false;
			object[] args = none;
			if (call == one) {
				Type pt = one.GetParameters()[0].ParameterType;
				args = new object[] { hasArg || !pt.IsValueType ? value : Activator.CreateInstance(pt) };
			}
			IEnumerator routine = Invoke(c, call, args) as IEnumerator;
			if (routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, routine, null);
			return true;
		}

		// Exceptions from game code are logged and the loop goes on.
		internal static object Invoke(Component c, MethodInfo m, object[] args) {
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			catch (Exception e) { LogException(e); }
			return null;
		}

		internal static void Awaken(Component c) {
			if (c.awoken) return;
			c.awoken = true;
			Message(c, "Awake", null, false);
			Behaviour b = c as Behaviour;
			if (b == null || b.isEnabled) Message(c, "OnEnable", null, false);
		}

		// Awake for the components of a live object that became active (or was just cloned).
		internal static void Wake(GameObject root) {
			if (!root.IsLive) return;
			foreach (GameObject g in root.Tree()) {
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray()) if (!c.destroyed) Awaken(c);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method) {
			Coroutine co = new Coroutine(owner, routine, method);
			if (routine == null) { co.done = true; return co; }
			if (!Alive(co)) {
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static bool Alive(Coroutine co) {
			return !co.owner.destroyed && co.owner.go.IsLive && co.owner.go.activeInHierarchy;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method) {
			foreach (Coroutine co in coroutines) {
				if (co.owner == (object)owner && (method == null || co.method == method)) co.done = true;
			}
		}

		internal static void StopCoroutinesIn(GameObject root) {
			List<GameObject> tree = root.Tree();
			foreach (Coroutine co in coroutines) if (tree.Contains(co.owner.go)) co.done = true;
		}

		static void Resume(Predicate<Coroutine> due) {
			coroutines.RemoveAll(c => c.done);
			foreach (Coroutine co in coroutines.FindAll(due)) Step(co);
		}

		// Runs the routine to its next yield and records what it waits for.
		static void Step(Coroutine co) {
			if (co.done || co.running) return;
			if (!Alive(co)) { co.done = true; return; }
			object y;
			co.running = true;
			try {
				bool more = co.routine.MoveNext();
				y = more ? co.routine.Current : null;
				if (!more) { co.running = false; Finish(co); return; }
			}
			catch (Exception e) {
				co.running = false;
				LogException(e);
				Finish(co);
				return;
			}
			co.running = false;
			if (co.done) return;
			co.frame = frame;
			co.wait = Coroutine.Wait.Frame;
			if (y is WaitForSeconds) {
				co.wait = Coroutine.Wait.Seconds;
				co.until = Time.now + ((WaitForSeconds)y).seconds;
			}
			else if (y is WaitForEndOfFrame) co.wait = Coroutine.Wait.EndOfFrame;
			else if (y is WaitForFixedUpdate) co.wait = Coroutine.Wait.Fixed;
			else if (y is Coroutine) {
				Coroutine child = (Coroutine)y;
				if (child.done) return;
				co.wait = Coroutine.Wait.Nested;
				co.child = child;
				child.parent = co;
			}
			else if (y is IEnumerator) {
				Coroutine child = new Coroutine(co.owner, (IEnumerator)y, null);
				co.wait = Coroutine.Wait.Nested;
				co.child = child;
				child.parent = co;
				coroutines.Add(child);
				Step(child);
			}
		}

		// A parent waiting on a finished coroutine goes on at once.
		static void Finish(Coroutine co) {
			co.done = true;
			Coroutine p = co.parent;
			if (p != null && !p.done && p.wait == Coroutine.Wait.Nested && p.child == co) {
				p.child = null;
				Step(p);
			}
		}

		// ---- destroys and scenes ----

		internal static void ScheduleDestroy(Object obj, float t) {
			doomed.Add(new KeyValuePair<Object, double>(obj, Time.now + t));
		}

		static void DestroyDue() {
			for (int pass = 0; pass < 100; pass++) {
				List<Object> due = new List<Object>();
				doomed.RemoveAll(d => {
					if (d.Key.destroyed) return true;
					if (Time.now < d.Value - 1e-5) return false;
					due.Add(d.Key);
					return true;
				});
				if (due.Count == 0) return;
				foreach (Object o in due) DestroyNow(o);
			}
		}

		// OnDestroy goes to components that got Awake; a GameObject takes its children with it.
		static void DestroyNow(Object o) {
			if (o.destroyed) return;
			Component comp = o as Component;
			if (comp is Transform) { Debug.LogError("Can't destroy a Transform; destroy its GameObject."); return; }
			if (comp != null) {
				if (comp.awoken) Message(comp, "OnDestroy", null, false);
				comp.destroyed = true;
				comp.go.components.Remove(comp);
				return;
			}
			GameObject g = o as GameObject;
			if (g == null) { o.destroyed = true; return; }
			List<GameObject> tree = g.Tree();
			foreach (GameObject x in tree) {
				foreach (Component c in x.components.ToArray()) {
					if (c.awoken && !c.destroyed && !(c is Transform)) Message(c, "OnDestroy", null, false);
				}
			}
			foreach (GameObject x in tree) {
				x.destroyed = true;
				foreach (Component c in x.components) c.destroyed = true;
				objects.Remove(x);
			}
			Transform p = g.transform.par;
			if (!ReferenceEquals(p, null)) p.kids.Remove(g.transform);
		}

		internal static void QueueLoad(string name, bool additive) {
			loads.Add(new KeyValuePair<string, bool>(name, additive));
		}

		// LoadLevel destroys every root not kept by DontDestroyOnLoad, then builds the scene.
		static void Load() {
			KeyValuePair<string, bool>[] pending = loads.ToArray();
			loads.Clear();
			foreach (KeyValuePair<string, bool> l in pending) {
				Action build;
				if (!scenes.TryGetValue(l.Key, out build)) {
					Debug.LogError("Level '" + l.Key + "' couldn't be loaded because it is not registered.");
					continue;
				}
				if (!l.Value) {
					foreach (GameObject g in objects.ToArray()) {
						if (!g.destroyed && ReferenceEquals(g.transform.par, null) && !g.asset && !g.keep) DestroyNow(g);
					}
					DestroyDue();
					LoadedLevelName = l.Key;
				}
				Guard(build);
			}
		}
	}
}
