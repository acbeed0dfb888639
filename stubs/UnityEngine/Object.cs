// Stands in for the Unity engine (plain stand-in, no rendering): Object, the base of engine objects,
// with Instantiate (deep copy of a hierarchy, references inside the copy remapped) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		string objName;
		internal bool destroyed;
		public virtual string name { get => objName; set => objName = value; }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o == null ? IsNull(this) : ReferenceEquals(this, o);
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		// Takes effect at the end of the frame (after t seconds), as in Unity.
		public static void Destroy(Object obj, float t = 0f) => Engine.QueueDestroy(obj, t);

		// Components of type T in the scene, hierarchy order.
		public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object {
			var list = new List<T>();
			foreach (var root in Engine.roots.ToArray()) list.AddRange(root.GetComponentsInChildren<T>(includeInactive));
			return list.ToArray();
		}

		public static Object Instantiate(Object original) => Clone(original, null, false);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object => (T)Clone(original, parent, worldPositionStays);

		// Copies the hierarchy; fields, lists and UnityEvent listeners that refer inside it point to the copies.
		static Object Clone(Object original, Transform parent, bool worldStays) {
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			// An original that is neither a GameObject nor a Component, such as a
			// ScriptableObject, fails this cast with an exception, while Unity's Instantiate
			// clones such objects too.
			var srcGo = original as GameObject ?? ((Component)original).gameObject;
			var go = CloneTree(srcGo, map);
			foreach (var kv in map) if (kv.Key is Component c) CopyFields(c, kv.Value, map, 0);
			go.name = srcGo.name + "(Clone)";
			Transform t = go.transform, st = srcGo.transform;
			if (parent == null) Engine.roots.Add(go);
			else t.Attach(parent);
			if (parent == null || worldStays) { t.position = st.position; t.rotation = st.rotation; }
			if (go.activeInHierarchy) Engine.SetHierarchyActive(go, true);
			return original is Component ? (Object)map[original] : go;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map) {
			var go = new GameObject(src.name, false) { layer = src.layer };
			go.active = src.active;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (var c in src.components) {
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = go;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (var child in src.transform.children) CloneTree(child.gameObject, map).transform.Attach(go.transform);
			return go;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
		// Public or [SerializeField] instance fields, the ones Unity serializes, base classes included.
		internal static List<FieldInfo> SerializedFields(Type type) {
			if (fieldCache.TryGetValue(type, out var list)) return list;
			list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) list.Add(f);
			return fieldCache[type] = list;
		}

		internal static bool IsSerializable(Type t) {
			if (t.IsArray) return IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
				|| (t.IsClass && t != typeof(object) && !t.IsGenericType && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false));
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth) {
			foreach (var f in SerializedFields(src.GetType()))
				if (IsSerializable(f.FieldType)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth) {
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Events.UnityEventBase e) return e.CloneFor(map);
			var t = v.GetType();
			if (v is Array a) {
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return n;
			}
			if (v is IList l) {
				var n = (IList)Activator.CreateInstance(t);
				foreach (var x in l) n.Add(CopyValue(x, map, depth));
				return n;
			}
			if (depth > 7) return null;
			var c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, c, map, depth + 1);
			return c;
		}
	}

	public enum Space { World, Self }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
