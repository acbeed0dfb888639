// Stand-in for Steamworks.NET's SteamManager: starts a Steam client session when it wakes and runs
// the queued Steam callbacks every frame.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour {

	public static bool Initialized { get; private set; }

	void Awake() {
		SteamCallbacks.Init();
		Initialized = true;
	}

	void Update() {
		SteamCallbacks.Run();
	}

	void OnDestroy() {
		Initialized = false;
	}
}
