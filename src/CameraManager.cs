using UnityEngine;

/// <summary>Holds the white camera that covers the screen until the splash has opened.</summary>
public class CameraManager : MonoBehaviour {

	public static CameraManager instance;

	public Camera whiteCamera;

	void Awake() {
		instance = this;
	}
}
