// Stands in for the Unity engine (plain stand-in, no rendering): GameObject and Component.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		public int layer;
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool root) {
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			if (root) Engine.roots.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Engine.SetHierarchyActive(this, !was);
		}

		/// <summary>
		/// RequireComponent attributes are not honoured here; Unity would add the required
		/// components as well.
		/// </summary>
		public T AddComponent<T>() where T : Component {
			var c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy && c is MonoBehaviour b) Engine.Wake(b);
			return c;
		}

		public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var l = new List<T>();
			Collect(this, l, includeInactive);
			return l.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> l, bool inactive) {
			if (!inactive && !go.activeInHierarchy) return;
			foreach (var c in go.components) if (c is T t) l.Add(t);
			foreach (var ch in go.transform.children) Collect(ch.gameObject, l, inactive);
		}
		/// <summary>
		/// Also returns components on inactive objects, whereas Unity's default skips them.
		/// </summary>
		public T GetComponentInParent<T>() {
			for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default;
		}

		// Calls the named method (private too) on every MonoBehaviour of this object, as Unity does.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool found = false;
			if (activeInHierarchy)
				foreach (var c in components.ToArray()) {
					var m = c is MonoBehaviour ? Engine.FindMessage(c.GetType(), methodName) : null;
					if (m == null) continue;
					found = true;
					try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				}
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get => go; internal set => go = value; }
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component {
		[SerializeField] bool m_Enabled = true;
		public bool enabled {
			get => m_Enabled;
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour b && b.engAwoken && go.activeInHierarchy) Engine.SetLive(b, value);
			}
		}
		public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy;
	}
}
