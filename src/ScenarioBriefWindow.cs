/*
 * Shows the scenario from ScenarioBriefWindowParams. Start closes the window, and once the close
 * delay ends and the object is destroyed, it creates that scenario's game.
 */
using System.Collections;
using MiroRix.UI;
using UnityEngine.UI;
using TMPro;

// Shows the chosen scenario before its game starts.
public class ScenarioBriefWindow : DoomstarWindow {

	public TMP_Text nameLbl;
	public TMP_Text titleLbl;
	public TMP_Text bodyLbl;
	public Button startBtn;

	private Scenario scenario;

	protected override void Enable() {
		base.Enable();
		startBtn.onClick.AddListener(DoStart);
	}

	protected override void Disable() {
		base.Disable();
		startBtn.onClick.RemoveListener(DoStart);
	}

	private void DoStart() {
		// The close func runs from FinaliseDestroy, after this window has left the open list, so
		// CreateGame's CloseAllWindows does not reach this window again.
		SetCloseFunc(()=>{
			SceneManager.instance.CreateGame(scenario.gameSettings);
		});
		CloseSelf();
	}

	protected override IEnumerator ProcessOpen(WindowParams parameters) {
		scenario = ((ScenarioBriefWindowParams)parameters).scenario;
		nameLbl.text = scenario.character.GetName();
		titleLbl.text = ScriptLocalization.Get(scenario.titleText);
		bodyLbl.text = ScriptLocalization.Get(scenario.introText);
		return base.ProcessOpen(parameters);
	}
}
