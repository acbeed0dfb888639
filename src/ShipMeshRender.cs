using UnityEngine;

/// <summary>
/// A ship mesh wearing its owner's colours; hidden marks a piece the other side cannot see.
/// </summary>
public class ShipMeshRender : MonoBehaviour {

	public Material p1Material;
	public Material p2Material;
	public Material p1HiddenMaterial;
	public Material p2HiddenMaterial;

	public void UpdateTexture(Player owner, bool hidden) {
		Material material;
		if(owner.id == 0) {
			material = hidden ? p1HiddenMaterial : p1Material;
		} else {
			material = hidden ? p2HiddenMaterial : p2Material;
		}
		GetComponent<Renderer>().material = material;
	}
}
