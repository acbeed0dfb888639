/*
 * A level button: Init sets its index and state, and a click passes that index to the nearest
 * SinglePlayerMenuWindow above it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// One scenario of the selected character in SinglePlayerMenuWindow.
public class ScenarioButton : MonoBehaviour {

	public Button button;
	public TMP_Text numberLbl;
	public GameObject completedGrp;
	public GameObject lockedGrp;
	public GameObject lastGrp;

	private int index;

	void Awake() {
		button.onClick.AddListener(()=>{
			GetComponentInParent<SinglePlayerMenuWindow>().ClickScenario(index);
		});
	}

	public void Init(int index, bool completed, bool unlocked, bool isLast) {
		this.index = index;
		// The index is zero-based while the label counts from one, so index 0 shows "1".
		numberLbl.text = (index + 1).ToString();
		completedGrp.SetActive(completed);
		lockedGrp.SetActive(!unlocked);
		button.interactable = unlocked;
		lastGrp.SetActive(isLast);
	}
}
