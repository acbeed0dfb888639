// Stand-in for the Steam client's callback dispatch: Callback<T>.Create registers a handler; callbacks
// posted by the stand-in (or by tests, the way Steam would send them) run when SteamManager's Update
// calls SteamCallbacks.Run.
using System;
using System.Collections.Generic;

namespace Steamworks {
	public class Callback<T> {
		public delegate void DispatchDelegate(T param);

		public static Callback<T> Create(DispatchDelegate func) {
			SteamCallbacks.handlers.Add(o => {
				if (o is T) {
					func((T)o);
				}
			});
			return new Callback<T>();
		}
	}

	public static class SteamCallbacks {
		internal static List<Action<object>> handlers = new List<Action<object>>();
		static Queue<object> queue = new Queue<object>();

		public static void Post(object callback) {
			queue.Enqueue(callback);
		}

		// A new client session (SteamManager's Awake): no handlers, nothing queued, stats read back.
		internal static void Init() {
			handlers.Clear();
			queue.Clear();
			SteamFriends.known = new HashSet<ulong>() {SteamSettings.steamId};
			SteamUserStats.Load();
		}

		internal static void Run() {
			while (queue.Count > 0) {
				object callback = queue.Dequeue();
				foreach (Action<object> handler in handlers.ToArray()) {
					handler(callback);
				}
			}
		}
	}
}
