using UnityEngine;

/// <summary>
/// A ship model's base: its idle engine glow while still, its thrust while moving.
/// </summary>
public class ShipBaseRender : MonoBehaviour {

	public GameObject idleEngineObj;
	public GameObject moveEngineObj;

	public void StartMove() {
		idleEngineObj.SetActive(false);
		moveEngineObj.SetActive(true);
	}

	public void StopMove() {
		moveEngineObj.SetActive(false);
		idleEngineObj.SetActive(true);
	}
}
