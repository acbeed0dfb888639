using UnityEngine;

/// <summary>
/// One hull of a ship model. BoardEntityRender banks it from startRotation (its rest pose, set on
/// the prefab) on every frame of a turn.
/// </summary>
public class ShipInstanceRender : MonoBehaviour {

	public Quaternion startRotation = Quaternion.identity;

	public void StartBanking() {
		transform.localRotation = startRotation;
	}
}
