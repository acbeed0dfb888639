// Stand-in for BestHTTP's main-thread pump: a MonoBehaviour it creates on the first Send, whose
// Update runs the finished requests' callbacks.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BestHTTP {
	public class HTTPUpdateDelegator : MonoBehaviour {
		static HTTPUpdateDelegator instance;
		static ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();

		internal static void CheckInstance() {
			if (!instance) {
				instance = new GameObject("HTTP Update Delegator").AddComponent<HTTPUpdateDelegator>();
			}
		}

		internal static void Enqueue(Action action) {
			finished.Enqueue(action);
		}

		void Update() {
			Action action;
			while (finished.TryDequeue(out action)) {
				action();
			}
		}
	}
}
