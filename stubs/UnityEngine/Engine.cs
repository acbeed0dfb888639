// Stands in for the Unity engine (plain stand-in, no rendering): the frame loop (Engine, not Unity API),
// Time, Debug and Random.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine {
	// Lets the host and tests run frames, print the active scene and start afresh.
	public static class Engine {
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
		internal static double now;

		public static void Step(float dt) {
			Time.frameCount++;
			Time.deltaTime = dt;
			now += dt;
			Time.time = (float)now;
			var live = Object.FindObjectsOfType<MonoBehaviour>();
			// Each frame sends only Start and Update; Unity also sends FixedUpdate and LateUpdate,
			// which no behaviour gets here.
			foreach (var b in live) if (!b.engStarted && b.isActiveAndEnabled) { b.engStarted = true; Call(b, "Start"); }
			foreach (var b in live) if (b.engStarted && b.isActiveAndEnabled) Call(b, "Update");
			foreach (var c in coroutines.ToArray()) if (!c.done && c.Ready) c.Advance();
			foreach (var p in pendingDestroys.ToArray())
				if (p.Value <= now + 1e-5) { pendingDestroys.Remove(p); DestroyNow(p.Key); }
			Input.EndFrame();
		}

		// Each active object, in hierarchy order, indented by depth: name, world position, any label text or
		// chosen dropdown option, and whether a toggle is on.
		public static string Dump() {
			var sb = new StringBuilder();
			foreach (var root in roots.ToArray()) Dump(root, 0, sb);
			return sb.ToString();
		}
		static void Dump(GameObject go, int depth, StringBuilder sb) {
			if (!go.active) return;
			sb.Append(' ', depth * 2).Append(go.name).Append(' ').Append(go.transform.position.ToString());
			var text = go.GetComponent<UI.Text>()?.text ?? go.GetComponent<TMPro.TMP_Text>()?.text;
			var dropdown = go.GetComponent<UI.Dropdown>();
			if (dropdown != null && dropdown.options.Count > 0) text = dropdown.options[dropdown.value].text;
			if (text != null) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
			var toggle = go.GetComponent<UI.Toggle>();
			if (toggle != null) sb.Append(toggle.isOn ? " on" : " off");
			sb.Append('\n');
			foreach (var ch in go.transform.children) Dump(ch.gameObject, depth + 1, sb);
		}

		// Drops every object (no callbacks) and the engine's static state.
		public static void Reset() {
			foreach (var c in Object.FindObjectsOfType<Component>(true)) c.destroyed = c.gameObject.destroyed = true;
			roots.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			now = 0;
			Time.time = Time.deltaTime = 0f;
			Time.frameCount = 0;
			Input.Clear();
			Screen.SetResolution(1920, 1080, true);
			PlayerPrefs.Forget();
		}

		internal static void QueueDestroy(Object obj, float t) {
			if (obj != null) pendingDestroys.Add(new KeyValuePair<Object, double>(obj, now + t));
		}

		internal static void DestroyNow(Object obj) {
			if (obj == null) return;
			if (obj is GameObject go) {
				go.transform.Detach();
				foreach (var c in go.GetComponentsInChildren<Component>(true)) {
					if (c is MonoBehaviour b) Retire(b);
					c.destroyed = c.gameObject.destroyed = true;
				}
			} else if (obj is Component c) {
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				if (c is MonoBehaviour b) Retire(b);
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			} else obj.destroyed = true;
		}
		static void Retire(MonoBehaviour b) {
			if (b.destroyed) return;
			if (b.engLive) { b.engLive = false; Call(b, "OnDisable"); }
			b.StopAllCoroutines();
			if (b.engAwoken) Call(b, "OnDestroy");
		}

		// Runs Awake / OnEnable (or OnDisable, stopping coroutines) down an object whose activeInHierarchy changed.
		internal static void SetHierarchyActive(GameObject go, bool on) {
			foreach (var c in go.components.ToArray()) {
				if (go.activeInHierarchy != on) return;
				if (!(c is MonoBehaviour b) || b.destroyed) continue;
				if (on) Wake(b);
				else {
					if (b.engLive) SetLive(b, false);
					b.StopAllCoroutines();
				}
			}
			foreach (var ch in go.transform.children.ToArray()) if (ch.gameObject.active && !ch.destroyed) SetHierarchyActive(ch.gameObject, on);
		}
		internal static void Wake(MonoBehaviour b) {
			if (!b.engAwoken) { b.engAwoken = true; Call(b, "Awake"); }
			if (b.enabled && !b.engLive && b.gameObject.activeInHierarchy) SetLive(b, true);
		}
		internal static void SetLive(MonoBehaviour b, bool on) {
			b.engLive = on;
			Call(b, on ? "OnEnable" : "OnDisable");
		}

		static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
		// The most derived method of that name with at most one parameter, private or not.
		internal static MethodInfo FindMessage(Type type, string name) {
			if (messageCache.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) m = mi;
			return messageCache[(type, name)] = m;
		}
		// Calls a Unity message; an IEnumerator Start runs as a coroutine.
		internal static void Call(object target, string message) {
			var m = FindMessage(target.GetType(), message);
			if (m == null) return;
			try {
				var r = m.Invoke(target, null);
				if (r is IEnumerator e && target is MonoBehaviour b) b.StartCoroutine(e);
			} catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
	}

	public static class Random {
		static System.Random rng = new System.Random();
		/// <summary>
		/// A given seed gives System.Random's sequence, not the one Unity gives for the same seed.
		/// </summary>
		public static void InitState(int seed) => rng = new System.Random(seed);
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		/// <summary>
		/// Never yields max, because NextDouble is below 1, whereas Unity's float Range can return
		/// max itself.
		/// </summary>
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
	}
}
