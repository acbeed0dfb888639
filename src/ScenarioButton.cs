using UnityEngine;
using UnityEngine.UI;
using TMPro;

// One scenario of the selected character in SinglePlayerMenuWindow; a locked one ignores clicks.
public class ScenarioButton : MonoBehaviour {

	public Button button;
	public TMP_Text numberLbl;
	public GameObject completedGrp;
	public GameObject lockedGrp;
	public GameObject lastGrp;

	private int index;
	private bool unlocked;

	void Awake() {
		button.onClick.AddListener(()=>{
			if(unlocked) {
				GetComponentInParent<SinglePlayerMenuWindow>().ClickScenario(index);
			}
		});
	}

	public void Init(int index, bool completed, bool unlocked, bool isLast) {
		this.index = index;
		this.unlocked = unlocked;
		numberLbl.text = (index + 1).ToString();
		completedGrp.SetActive(completed);
		lockedGrp.SetActive(!unlocked);
		lastGrp.SetActive(isLast);
	}
}
