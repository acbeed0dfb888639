// Stands in for the Unity engine (plain stand-in, no rendering): UnityEvent and UnityAction, plus one
// type each for UnityEngine.EventSystems and UnityEngine.Networking.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase {
		internal List<Delegate> calls = new List<Delegate>();
		protected void Add(Delegate d) => calls.Add(d);
		protected void Remove(Delegate d) => calls.Remove(d);
		protected Delegate[] Snapshot() => calls.ToArray();

		// A copy for an instantiated hierarchy: listeners on objects inside the copy are re-pointed to their copies.
		internal UnityEventBase CloneFor(Dictionary<object, object> map) {
			var n = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (var d in calls)
				n.calls.Add(d.Target is Object o && map.TryGetValue(o, out var copy) ? Delegate.CreateDelegate(d.GetType(), copy, d.Method) : d);
			return n;
		}
	}

	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void Invoke() { foreach (UnityAction a in Snapshot()) a(); }
	}

	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.Networking {
	public class UnityWebRequest { }
}
