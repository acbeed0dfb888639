using UnityEngine;
using UnityEngine.UI;
using TMPro;

// One character's entry in SinglePlayerMenuWindow; the window listens to its button.
public class ScenarioPanel : MonoBehaviour {

	public AI.Character character;
	public Button button;
	public TMP_Text nameLbl;
	public GameObject lockedGrp;
	public GameObject selectedGrp;

	public void Init(AI.Character character, bool unlocked) {
		this.character = character;
		// Names the copy after its character, so each panel can be told apart.
		name = character.ToString();
		nameLbl.text = character.GetName();
		lockedGrp.SetActive(!unlocked);
	}

	public void UpdateSelected(bool selected) {
		selectedGrp.SetActive(selected);
	}
}
