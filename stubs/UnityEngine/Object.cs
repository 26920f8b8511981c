// A plain stand-in for the Unity engine (Object and cloning), not the real thing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		[NonSerialized] string objName = "";
		[NonSerialized] internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		/// <summary>
		/// Unity's Equals treats a destroyed object as equal to null, as == does. Here Equals
		/// compares references only, so a destroyed object's Equals(null) is false.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		// Takes effect at the end of the frame in which t scaled seconds have passed.
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t);
		}

		// Marks the root of the object's hierarchy as kept by LoadLevel.
		public static void DontDestroyOnLoad(Object obj) {
			GameObject g = GameObject.Of(obj);
			if (g != null) g.transform.Root.gameObject.keep = true;
		}

		public static Object Instantiate(Object original) {
			GameObject g = GameObject.Of(original);
			if (g == null) return Copy(original);
			return Clone(original, g.transform.position, g.transform.rotation);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			if (GameObject.Of(original) == null) return Copy(original);
			return Clone(original, position, rotation);
		}

		// Every component of type T on a live object (not an asset, not destroyed, active in hierarchy).
		internal static List<T> FindLive<T>() {
			List<T> r = new List<T>();
			foreach (GameObject g in Engine.objects) {
				if (!g.IsLive || !g.activeInHierarchy) continue;
				foreach (Component c in g.components) {
					if (c is T && !c.destroyed) r.Add((T)(object)c);
				}
			}
			return r;
		}

		static Object Copy(Object o) {
			if (IsNull(o)) throw new ArgumentException("The Object you want to instantiate is null.");
			Object c = (Object)o.MemberwiseClone();
			c.name = o.name + "(Clone)";
			return c;
		}

		static Object Clone(Object original, Vector3 position, Quaternion rotation) {
			GameObject src = GameObject.Of(original);
			if (src.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> from = new List<Component>();
			GameObject root = Build(src, map, from);
			foreach (Component c in from) CopyFields(c, (Component)map[c], map);
			Transform t = root.transform;
			t.lp = position;
			t.lr = rotation;
			root.name = src.name + "(Clone)";
			Engine.Wake(root);
			return map[original];
		}

		static GameObject Build(GameObject s, Dictionary<Object, Object> map, List<Component> from) {
			GameObject g = new GameObject(s.name);
			g.layer = s.layer;
			g.activeSelf = s.activeSelf;
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.ls = s.transform.ls;
			foreach (Component c in s.components) {
				if (c is Transform || c.destroyed) continue;
				map[c] = g.Attach(c.GetType());
				from.Add(c);
			}
			foreach (Transform child in s.transform.kids) {
				if (child.gameObject.destroyed) continue;
				Transform k = Build(child.gameObject, map, from).transform;
				k.par = g.transform;
				g.transform.kids.Add(k);
				k.lp = child.lp;
				k.lr = child.lr;
			}
			return g;
		}

		static void CopyFields(Component s, Component d, Dictionary<Object, Object> map) {
			for (Type t = s.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != null; t = t.BaseType) {
				CopyDeclared(t, s, d, map, 0);
			}
			if (s is Behaviour) ((Behaviour)d).isEnabled = ((Behaviour)s).isEnabled;
		}

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Copies the fields Unity would serialize: public or [SerializeField], not [NonSerialized], not readonly.
		static void CopyDeclared(Type t, object s, object d, Dictionary<Object, Object> map, int depth) {
			foreach (FieldInfo f in t.GetFields(Declared)) {
				if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
				object v;
				if (CopyValue(f.GetValue(s), f.FieldType, map, depth, out v)) f.SetValue(d, v);
			}
		}

		// False when Unity wouldn't serialize a value of this type (the clone keeps its initializer).
		static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object r) {
			r = v;
			if (typeof(Object).IsAssignableFrom(type)) {
				Object m;
				if (v != null && map.TryGetValue((Object)v, out m)) r = m;
				return true;
			}
			// Any struct is copied whole here. Unity's serializer copies only primitives, enums,
			// its own structs and [Serializable] structs, so in Unity a clone keeps the
			// initializer for other structs.
			if (type == typeof(string) || type.IsValueType) return true;
			if (depth > 10) return false;
			if (type.IsArray && type.GetArrayRank() == 1) {
				// A null array or List stays null in the clone; Unity's serializer would give an
				// empty one.
				if (v == null) return true;
				Type et = type.GetElementType();
				Array a = (Array)v, b = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(Element(a.GetValue(i), et, map, depth), i);
				r = b;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				if (v == null) return true;
				Type et = type.GetGenericArguments()[0];
				IList b = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)v) b.Add(Element(e, et, map, depth));
				r = b;
				return true;
			}
			if (!IsSerializableClass(type)) return false;
			// Unity serializes such a field by its declared type, so a subclass instance comes
			// back as the base type and a null comes back as a new instance. This copy keeps the
			// runtime type and keeps null.
			if (v == null) return true;
			Type rt = v.GetType();
			object c;
			try { c = Activator.CreateInstance(rt, true); }
			catch (MissingMethodException) { c = RuntimeHelpers.GetUninitializedObject(rt); }
			for (Type t = rt; t != null && t != typeof(object); t = t.BaseType) CopyDeclared(t, v, c, map, depth + 1);
			r = c;
			return true;
		}

		static object Element(object e, Type et, Dictionary<Object, Object> map, int depth) {
			object r;
			return CopyValue(e, et, map, depth + 1, out r) ? r : e;
		}

		// A [Serializable] class of the game or the stand-in (BCL collections and delegates are left out).
		static bool IsSerializableClass(Type t) {
			if (!t.IsClass || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (!t.IsDefined(typeof(SerializableAttribute), false)) return false;
			string asm = t.Assembly.GetName().Name;
			return !asm.StartsWith("System") && asm != "mscorlib";
		}
	}
}
