using UnityEngine;

// Holds the developer panel; in Development builds the back-quote key toggles it.
public class OverlayUIManager : MonoBehaviour {

	public static OverlayUIManager instance;

	public DevPanel devPanel;

	void Awake() {
		instance = this;
	}

	void Update() {
		if(ResourceSingleton<DoomstarSettings>.Instance.buildType == DoomstarSettings.BuildType.Development && Input.GetKeyDown(KeyCode.BackQuote)) {
			devPanel.gameObject.SetActive(!devPanel.gameObject.activeSelf);
		}
	}
}
