/*
 * Builds the single-player screen: one panel per AI character, the selected character's scenarios
 * as numbered buttons, and details for the selected scenario. Opening runs ProcessOpen, then
 * Redraw, then DrawCharacters and RefreshCharacter, and RefreshCharacter ends in RefreshScenario.
 * Three fields are shared along this chain: selectedCharacter, scenarios (that character's list)
 * and selectedScenario. Both ClickScenario and the character panels change the selection and then
 * rerun the later steps.
 */
using System.Collections;
using System.Collections.Generic;
using MiroRix.UI;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class SinglePlayerMenuWindow : DoomstarWindow {

	public ScenarioPanel scenarioPanelPrefab;
	public Transform contentView;
	public Button backBtn;
	[Header("Character")]
	public TMP_Text titleLbl;
	public TMP_Text subTitleLbl;
	[Header("Scenario")]

	public GameObject scenarioContentsGrp;
	public TMP_Text scenarioTitleLbl;
	public TMP_Text scenarioBoardSizeLbl;
	public TMP_Text scenarioShipCountLbl;
	public TMP_Text scenarioBodyLbl;

	public Button startGameBtn;
	public TextMeshProUGUI lockedLbl;
	
	public GameObject scenarioGrp;
	public List<ScenarioButton> scenarioButtons;
	
	/// <summary>
	/// Panels created by DrawCharacters, kept so a later redraw can destroy them.
	/// </summary>
	private List<ScenarioPanel> characterPanels = new List<ScenarioPanel>();
	
	private AI.Character selectedCharacter;
	private Scenario selectedScenario;
	private int selectedScenarioIndex;
	private List<Scenario> scenarios = new List<Scenario>();
	
	/// <summary>
	/// Listeners added here are removed in Disable, so reopening the window does not stack
	/// duplicate handlers.
	/// </summary>
	protected override void Enable() {
		base.Enable();
		backBtn.onClick.AddListener(DoBack);
		startGameBtn.onClick.AddListener(DoGame);
	}
	
	protected override void Disable() {
		base.Disable();
		backBtn.onClick.RemoveListener(DoBack);
		startGameBtn.onClick.RemoveListener(DoGame);
	}
	
	private void OnToggleCustom(bool isOn) {
		if(isOn) {
			
		}
	}
	
	private void DoGame() {
		// The brief window is registered as the close callback, then this window closes itself.
		SetCloseFunc(()=>{
			WindowManager.instance.OpenWindow<ScenarioBriefWindow>(new ScenarioBriefWindowParams{ scenario = selectedScenario });
		});
		CloseSelf();
	}
	
	private void DoBack() {
		WindowManager.instance.OpenWindow<MainMenuWindow>();
	}

	public void Redraw() {
		DrawCharacters();
		RefreshCharacter();
	}

	private void DrawCharacters() {
		// Existing panels are destroyed first so that a redraw does not duplicate them.
		while(characterPanels.Count>0) {
			Destroy(characterPanels[0].gameObject);
			characterPanels.RemoveAt(0);
		}

		var sortedChars = EnumUtil.GetValues<AI.Character>();
		foreach(var character in sortedChars) {
			var panel = this.CustomInstantiate(scenarioPanelPrefab);
			panel.transform.SetParent(contentView);
			panel.transform.localScale = Vector3.one;
			// A character counts as unlocked when the conditions of its first scenario are met, so
			// every character needs at least one scenario.
			panel.Init(character, Condition.HasMetConditions(DoomstarUser.me, Scenario.GetScenariosByCharacter(character)[0].conditions));
			panel.UpdateSelected(selectedCharacter == character);
			panel.gameObject.SetActive(true);
			// The panel is declared inside the loop, so each listener passes its own panel.
			panel.button.onClick.AddListener(()=>{ OnSelectCharacter(panel); });
			characterPanels.Add(panel);

		}
	}

	private void OnSelectCharacter(ScenarioPanel scenarioPanel) {
		selectedCharacter = scenarioPanel.character;
		for(var i=0;i<characterPanels.Count;i++) {
			characterPanels[i].UpdateSelected(characterPanels[i].character == selectedCharacter);
		}
		RefreshCharacter();
	}

	private void RefreshCharacter() {
		scenarios = Scenario.GetScenariosByCharacter(selectedCharacter);
		// This is the fallback. The loop below overwrites it with each unlocked scenario, so it
		// ends on the last unlocked one in list order. For example, [A unlocked, B unlocked, C
		// locked] gives B, and if none are unlocked it stays on the first.
		selectedScenario = scenarios[0];
		for(var i=0;i<scenarioButtons.Count;i++) {
			ScenarioButton scenarioButton = scenarioButtons[i];
			// Buttons past the end of the list are hidden. With 5 buttons and 3 scenarios, buttons
			// 3 and 4 are hidden.
			if(i<scenarios.Count) {
				Scenario scenario = scenarios[i];
				bool unlocked = Condition.HasMetConditions(DoomstarUser.me, scenario.conditions);
				if(unlocked) {
					selectedScenario = scenario;
				}
				// The last argument marks the final scenario in the character's list.
				scenarioButton.Init(i, DoomstarUser.me.HasCompletedScenario(scenario.id), unlocked, i == scenarios.Count-1);
				scenarioButton.gameObject.SetActive(true);
			} else {
				scenarioButton.gameObject.SetActive(false);
			}
		}

		titleLbl.text = Lexicon.GetCharacterText(Lexicon.CharacterTextType.Name, selectedCharacter);
		subTitleLbl.text = Lexicon.GetCharacterText(Lexicon.CharacterTextType.Tagline, selectedCharacter);
		RefreshScenario();
	}

	private void RefreshScenario() {

		bool unlocked = Condition.HasMetConditions(DoomstarUser.me, selectedScenario.conditions);
		// The details group, start button and locked label all follow whether the selected
		// scenario's conditions are met.
		scenarioGrp.SetActive(unlocked);
		if(unlocked) {
			scenarioTitleLbl.text = ScriptLocalization.Get(selectedScenario.titleText);
			scenarioBodyLbl.text = ScriptLocalization.Get(selectedScenario.introText);
			// Populate is called before the board size and ship count are read from the settings.
			selectedScenario.gameSettings.Populate();
			scenarioBoardSizeLbl.text = selectedScenario.gameSettings.boardWidth + "x" + selectedScenario.gameSettings.boardLength;
			// The ship count shown is the number of player-two starting entities.
			scenarioShipCountLbl.text = selectedScenario.gameSettings.p2StartingEntities.Count.ToString();
		}
		startGameBtn.gameObject.SetActive(unlocked);
		lockedLbl.gameObject.SetActive(!unlocked);
		if(!unlocked) {
			// The locked message names the character whose enum value is one lower than the
			// selected one.
			var prevChar = (AI.Character)((int)selectedCharacter-1);
			lockedLbl.text = "Defeat " + prevChar.GetName() + " to unlock " + selectedCharacter.GetName();
		}
	}
	
	public void ClickScenario(int index) {
		selectedScenarioIndex = index;
		// The index must be below scenarios.Count for the current character.
		selectedScenario = scenarios[index];
		RefreshScenario();
	}
	
	protected override IEnumerator ProcessOpen(WindowParams parameters) {
		// These saved values seed the selection. Redraw then runs RefreshCharacter, which picks
		// selectedScenario again from the unlock rule above.
		selectedCharacter = DoomstarUser.me.GetCurrentCharacter();
		selectedScenario = DoomstarUser.me.GetCurrentScenario();
		Redraw();
		return base.ProcessOpen(parameters);
	}
	
	void Update() {
		
	}
}
