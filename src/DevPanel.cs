/*
 * Gives a panel of switches that read and write the static DevTools flags, a button that fully
 * wipes the local user, and a launcher for the scenarios in Scenario.testScenarios. All wiring
 * happens once in Awake: each toggle takes its starting state from DevTools, then gets a listener
 * that writes changes back and refreshes whatever screen is affected.
 */
using MiroRix.UI;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DevPanel : MonoBehaviour {

	public Button closeBtn;
	public Toggle showOppositionChk;
	public Toggle unlockScenariosChk;
	public Toggle aiPlayMovesChk;
	public Dropdown testScenariosDrp;
	public Button testScenarioBtn;
	public Button clearPrefsBtn;
	
	void Awake() {
		closeBtn.onClick.AddListener(()=>{
			gameObject.SetActive(false);
		});
		clearPrefsBtn.onClick.AddListener(()=>{
			DoomstarUser.me.FullWipe();
		});
		// The toggle is set before its listener is added, so this first sync does not run the
		// handler.
		showOppositionChk.isOn = DevTools.isShowOppositionEntities;
		showOppositionChk.onValueChanged.AddListener((bool val)=>{
			DevTools.isShowOppositionEntities = val;
			if(Game.instance != null) {
				Game.instance.ToggleEnemyVisibility(val);
			}
		});
		unlockScenariosChk.isOn = DevTools.isUnlockScenarios;
		unlockScenariosChk.onValueChanged.AddListener((bool val)=>{
			DevTools.isUnlockScenarios = val;
			var currentWindow = WindowManager.instance.GetCurrentWindow();
			// Only the single-player menu shows scenario locks, so it is the only window redrawn
			// when the unlock flag changes.
			if(currentWindow != null && currentWindow is SinglePlayerMenuWindow) {
				(currentWindow as SinglePlayerMenuWindow).Redraw();
			}
		});
		aiPlayMovesChk.isOn = DevTools.isAIPlayMoves;
		aiPlayMovesChk.onValueChanged.AddListener((bool val)=>{
			DevTools.isAIPlayMoves = val;
		});

		// The option list is replaced rather than added to, so dropdown index i always matches
		// Scenario.testScenarios[i], which the launch button relies on.
		testScenariosDrp.options = new List<Dropdown.OptionData>();
		foreach(var scenario in Scenario.testScenarios) {
			testScenariosDrp.options.Add(new Dropdown.OptionData{ text = scenario.titleText });
		}

		testScenarioBtn.onClick.AddListener(()=>{
			// Open windows are closed before the test game is created from the chosen scenario's
			// settings.
			WindowManager.instance.CloseAllWindows();
			SceneManager.instance.CreateGame(Scenario.testScenarios[testScenariosDrp.value].gameSettings);
			gameObject.SetActive(false);
		});
	}
}
