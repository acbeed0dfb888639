using UnityEngine;
using TMPro;

/// <summary>
/// The in-game HUD: the selected piece's name and power, and the opponent's panel with its chat box.
/// </summary>
public class GameUIManager : MonoBehaviour {

	public static GameUIManager instance;

	public GamePlayerPanel player2Panel;
	public GameObject selectedGrp;
	public TMP_Text selectedNameLbl;
	public TMP_Text selectedPowerLbl;

	void Awake() {
		instance = this;
	}

	public void OnSelectedBoardEntity(BoardEntity boardEntity) {
		selectedGrp.SetActive(boardEntity != null);
		if(boardEntity != null) {
			selectedNameLbl.text = boardEntity.GetName();
			selectedPowerLbl.text = boardEntity.GetPowerIconLabel();
		}
	}
}
