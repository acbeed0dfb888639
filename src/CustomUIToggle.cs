using UnityEngine;
using UnityEngine.UI;

public class CustomUIToggle : MonoBehaviour {

	public Toggle toggle;
	public Text mainLbl;
	public GameObject[] toggleGraphics;
	// Use this for initialization
	private void Awake () {
		// Applies the look of the current toggle.isOn; later changes update it through OnEnable's listener.
		OnChange(toggle.isOn);
	}
	
	protected void OnEnable () {
		toggle.onValueChanged.AddListener(OnChange);
	}

	protected void OnDisable(){
		// Paired with OnEnable, so re-enabling never adds a second listener.
		toggle.onValueChanged.RemoveListener(OnChange);
	}

	void OnChange(bool isOn){
		foreach(var g in toggleGraphics){
			g.SetActive(isOn);
		}
		mainLbl.color = isOn ? Color.white : Color.gray;
	}
			
}
