/*
 * Drives the single-player campaign screens with command strings such as press, key, choose and
 * wait passed to Runner.Run, then checks labels, window types and game state. Each test starts
 * from a reset engine, its own new prefs file in the temp folder and a freshly built scene, so no
 * saved progress carries over between tests. The helpers chain into one path: OpenMenu reaches the
 * menu, the start buttons open a scenario, PlaceFleet finishes setup and EnemyCommandShip gives
 * the piece to act on.
 */
using System;
using System.IO;
using Host;
using MiroRix.UI;
using TMPro;
using UnityEngine;
using Xunit;

// The campaign menu, progress, the developer panel and dialogue, through the host's scene.
public class CampaignTests : IDisposable {

	/// <summary>
	/// Reset comes first so the prefs path and the scene are set on a cleared engine.
	/// </summary>
	public CampaignTests() {
		Engine.Reset();
		PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		Scene.Build();
		Runner.Run("wait 3");
	}

	/// <summary>
	/// xUnit makes a new instance per test and calls Dispose after it, so these static flags are
	/// switched off even when an assert fails.
	/// </summary>
	public void Dispose() {
		DevTools.isShowOppositionEntities = DevTools.isUnlockScenarios = DevTools.isAIPlayMoves = false;
	}

	/// <summary>
	/// Labels are read by object name throughout: Runner.Find locates the object and its TMP_Text
	/// gives the shown string.
	/// </summary>
	static string Text(string name) {
		return Runner.Find(name).GetComponent<TMP_Text>().text;
	}

	static void OpenMenu() {
		Runner.Run("press singlePlayerBtn");
		Runner.Run("wait 1");
	}

	// Places Player.me's fleet on its free setup tiles; the last one starts the game.
	static void PlaceFleet() {
		// The selection positions are fetched again for each piece, so each takes whatever is
		// first in the list at that moment rather than one tile for all.
		var board = Game.instance.board;
		foreach(var e in board.GetUnplacedSelectionEntities(Player.me)) {
			board.PlaceEntityOnSelectionPosition(Player.me, e, board.GetSelectionPositions(Player.me)[0]);
		}
	}

	/// <summary>
	/// The AI is players[1]; List.Find gives null when no command ship matches, and callers that
	/// set its state would then throw.
	/// </summary>
	static BoardEntity EnemyCommandShip() {
		return Game.instance.board.entities.Find(e => e.owner == Game.instance.players[1] && e.IsCommandShip());
	}

	[Fact]
	public void MenuShowsCharactersAndScenariosAndStartsTheBriefedGame() {
		OpenMenu();
		var panels = UnityEngine.Object.FindObjectsOfType<ScenarioPanel>();
		// The indices below rely on this order: panel 0 is the Admiral, panel 1 is Alien.
		Assert.Equal(new[] { "Admiral", "Alien", "CaptainLondi", "Daniel" }, Array.ConvertAll(panels, p => p.name));
		// On a fresh prefs file the first character is open and the second is locked.
		Assert.False(panels[0].lockedGrp.activeSelf);
		Assert.True(panels[1].lockedGrp.activeSelf);
		Assert.Equal("The Admiral", Text("titleLbl"));
		Assert.Equal("Old guard", Text("subTitleLbl"));
		Assert.Equal("First Command", Text("scenarioTitleLbl"));
		Assert.Equal("6x8", Text("scenarioBoardSizeLbl"));
		Assert.Equal("7", Text("scenarioShipCountLbl"));
		// The Admiral's second scenario is locked: its button does not take the press.
		Runner.Run("press scenarioBtn2");
		Assert.Equal("First Command", Text("scenarioTitleLbl"));

		Runner.Run("press Alien");
		Assert.Equal("Nkung", Text("titleLbl"));
		Assert.Equal("Defeat The Admiral to unlock Nkung", Text("lockedLbl"));
		// A locked character can still be selected and shown, but the start button is hidden.
		Assert.False(((SinglePlayerMenuWindow)WindowManager.instance.GetCurrentWindow()).startGameBtn.gameObject.activeSelf);

		Runner.Run("press Admiral");
		Runner.Run("press startGameBtn");
		Runner.Run("wait 1");
		Assert.IsType<ScenarioBriefWindow>(WindowManager.instance.GetCurrentWindow());
		Assert.Equal("First Command", Text("titleLbl"));
		Runner.Run("press startBtn");
		Runner.Run("wait 1");
		// Scenario id 1 matches the brief, and the AI's 7 pieces match the ship count the menu
		// showed.
		Assert.Equal(1, Game.instance.settings.scenario.id);
		Assert.Equal(7, Game.instance.board.GetBoardEntitiesByPlayer(Game.instance.players[1]).Count);
	}

	[Fact]
	public void BackOpensTheMainMenu() {
		OpenMenu();
		Runner.Run("press backBtn");
		Runner.Run("wait 1");
		Assert.IsType<MainMenuWindow>(WindowManager.instance.GetCurrentWindow());
	}

	[Fact]
	public void WinningMovesProgressOnAndUnlocksTheNextCharacter() {
		OpenMenu();
		Runner.Run("press startGameBtn");
		Runner.Run("wait 1");
		Runner.Run("press startBtn");
		Runner.Run("wait 1");
		PlaceFleet();
		// With the AI's command ship marked destroyed, submitting an empty turn ends the game as a
		// win, completing scenario 1 and making 2 current.
		EnemyCommandShip().state = BoardEntity.State.DESTROYED;
		Game.instance.SubmitTurnAction();
		Assert.True(DoomstarUser.me.HasCompletedScenario(1));
		Assert.Equal(2, DoomstarUser.me.GetCurrentScenario().id);
		// The result is dismissed and the game left through Escape and the quit button before the
		// menu is reopened.
		Runner.Run("press okBtn");
		Runner.Run("key Escape");
		Runner.Run("wait 1");
		Runner.Run("press quitBtn");
		Runner.Run("wait 1");
		OpenMenu();
		Assert.Equal("Minefields", Text("scenarioTitleLbl"));

		// Completing scenario 2 in code is enough to move the current character to Alien; the menu
		// is closed and reopened to read the new progress.
		DoomstarUser.me.CompleteScenario(2);
		Assert.Equal(AI.Character.Alien, DoomstarUser.me.GetCurrentCharacter());
		Runner.Run("press backBtn");
		Runner.Run("wait 1");
		OpenMenu();
		Assert.Equal("Nkung", Text("titleLbl"));
		Assert.Equal("The Rift", Text("scenarioTitleLbl"));
		Assert.False(UnityEngine.Object.FindObjectsOfType<ScenarioPanel>()[1].lockedGrp.activeSelf);
	}

	[Fact]
	public void DevPanelTogglesFlagsStartsTestScenariosAndClearsPrefs() {
		OpenMenu();
		Runner.Run("press Alien");
		// A flag already on when the panel first opens shows its toggle on.
		DevTools.isUnlockScenarios = true;
		// BackQuote opens the developer panel.
		Runner.Run("key BackQuote");
		Assert.True(Runner.Find("unlockScenariosChk").GetComponent<CustomUIToggle>().toggleGraphics[0].activeSelf);
		// Two presses turn the flag off and on again, so the toggle ends as it began.
		Runner.Run("press unlockScenariosChk");
		Runner.Run("press unlockScenariosChk");
		Assert.True(Runner.Find("unlockScenariosChk").GetComponent<CustomUIToggle>().toggleGraphics[0].activeSelf);
		// The open window is redrawn at once: Alien's last scenario is now the selected one.
		Assert.Equal("Contact", Text("scenarioTitleLbl"));
		// A third press leaves the flag off before the test scenario starts.
		Runner.Run("press unlockScenariosChk");

		Assert.Equal("Test: black holes", Runner.Find("testScenariosDrp").GetComponent<UnityEngine.UI.Dropdown>().options[1].text);
		// Index 1 is the entry just checked, and it maps to Scenario.testScenarios[1].
		Runner.Run("choose testScenariosDrp 1");
		Runner.Run("press testScenarioBtn");
		Runner.Run("wait 1");
		// The game uses that test scenario's GameSettings instance itself, and starting closes
		// every window and the panel.
		Assert.Same(Scenario.testScenarios[1].gameSettings, Game.instance.settings);
		Assert.Empty(WindowManager.instance.GetCurrentWindows());
		Assert.False(OverlayUIManager.instance.devPanel.gameObject.activeSelf);

		// The AI's command ship stays hidden from me until showOppositionChk is pressed.
		Assert.False(EnemyCommandShip().CanPlayerSee(Player.me));
		Runner.Run("key BackQuote");
		Runner.Run("press showOppositionChk");
		Assert.True(EnemyCommandShip().CanPlayerSee(Player.me));

		// With AI plays moves, AILogic takes Player.me's turn as soon as the fleet is placed.
		Runner.Run("press aiPlayMovesChk");
		Runner.Run("press closeBtn");
		PlaceFleet();
		// Right after the last piece is placed it is still my turn, yet a turn action is already
		// being processed.
		Assert.True(Game.instance.isProcessingTurnAction && Game.instance.IsMyTurn());
		var mine = Game.instance.board.GetBoardEntitiesByPlayer(Player.me);
		// Start positions are matched by index, so after the wait at least one of my pieces must
		// have moved or been destroyed.
		var start = mine.ConvertAll(e => e.position);
		Runner.Run("wait 5");
		Assert.Contains(mine, e => e.position != start[mine.IndexOf(e)] || !e.IsAlive());

		DoomstarUser.me.CompleteScenario(1);
		Runner.Run("key BackQuote");
		Runner.Run("press clearPrefsBtn");
		Assert.False(DoomstarUser.me.HasCompletedScenario(1));
	}

	[Fact]
	public void LexiconFillsEveryKnownLineForEachCharacter() {
		OpenMenu();
		Runner.Run("press startGameBtn");
		Runner.Run("wait 1");
		Runner.Run("press startBtn");
		Runner.Run("wait 1");
		// The name and the opponent's last affected piece are set first so lines that mention them
		// have values to fill.
		Player.me.name = "Ann";
		Player.me.GetOpponent().lastAffectedBoardEntity = EnemyCommandShip();
		foreach(AI.Character c in EnumUtil.GetValues<AI.Character>()) {
			foreach(Lexicon.CharacterTextType type in EnumUtil.GetValues<Lexicon.CharacterTextType>()) {
				// Each character and text type pair is drawn 12 times, since lines are picked
				// among variants; none may be empty or keep a '<'.
				for(var i = 0; i < 12; i++) {
					var line = Lexicon.GetCharacterText(type, c);
					Assert.NotEmpty(line);
					Assert.DoesNotContain("<", line);
				}
			}
		}
		Assert.Equal("Captain Londi", AI.Character.CaptainLondi.GetName());
		Assert.Equal("Nkung", AI.Character.Alien.GetName());
		Assert.Contains("Ann", Lexicon.GetCharacterText(Lexicon.CharacterTextType.Hello, AI.Character.Daniel));
	}
}
