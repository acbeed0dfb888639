// Stands in for the Unity engine (plain stand-in, no rendering): MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool engAwoken, engLive, engStarted;

		// Runs the first step at once; the rest from Engine.Step. Stops when the object deactivates.
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			Engine.coroutines.Add(c);
			c.Advance();
			return c;
		}
		public void StopCoroutine(Coroutine routine) => routine?.Stop();
		public void StopAllCoroutines() { foreach (var c in Engine.coroutines.ToArray()) if (c.owner == this) c.Stop(); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// The coroutine waits while keepWaiting is true, checked once per frame.
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits on.
	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly List<Coroutine> waiters = new List<Coroutine>();
		internal bool done;
		object wait;
		double resumeAt;
		int lastFrame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Ready => lastFrame != Time.frameCount && (wait is WaitForSeconds ? Engine.now >= resumeAt - 1e-5 : !(wait is Coroutine c) || c.done);

		internal void Advance() {
			lastFrame = Time.frameCount;
			wait = null;
			while (stack.Count > 0 && !done) {
				var e = stack.Peek();
				try {
					if (!e.MoveNext()) { stack.Pop(); continue; }
				} catch (Exception ex) {
					Debug.LogException(ex);
					break;
				}
				var y = e.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				if (y is WaitForSeconds w) resumeAt = Engine.now + w.seconds;
				if (y is Coroutine c && !c.done) c.waiters.Add(this);
				wait = y is Coroutine d && d.done ? null : y;
				return;
			}
			Stop();
			// Whoever yielded this coroutine goes on in the same frame.
			foreach (var w in waiters) if (!w.done && w.wait == this) w.Advance();
		}

		internal void Stop() { done = true; Engine.coroutines.Remove(this); }
	}
}
