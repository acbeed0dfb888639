/*
 * Tests of the windows' behaviour. Before each test the engine is reset, prefs go to a new temp
 * file, and the scene is rebuilt. Tests drive the game through Runner commands: "wait N" advances
 * N seconds, "press", "choose" and "key" act on named objects. They then check the current
 * windows, named labels, screen size, and Engine.Dump, a text dump of the scene.
 */
using System;
using System.IO;
using Host;
using MiroRix.UI;
using TMPro;
using UnityEngine;
using Xunit;

// Start, menus, the resolution check, alerts and pause, through the host's scene.
public class WindowTests {

	public WindowTests() {
		Engine.Reset();
		// A unique prefs file per test, so no saved settings or profile carry between tests.
		PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		Scene.Build();
	}

	static Window Current() {
		return WindowManager.instance.GetCurrentWindow();
	}

	static string Text(string name) {
		// Looks up an object by name and returns the text of its TMP_Text component.
		return Runner.Find(name).GetComponent<TMP_Text>().text;
	}

	static GameSettings FirstScenario() {
		// The first Admiral scenario gives ready-made settings for starting a board.
		return Scenario.GetScenariosByCharacter(AI.Character.Admiral)[0].gameSettings;
	}

	// Main menu → options → visual settings → 1280x720 applied.
	static void ApplyLowResolution() {
		// Three seconds takes the splash through to the main menu.
		Runner.Run("wait 3");
		Runner.Run("press optionsBtn");
		Assert.IsType<OptionsWindow>(Current());
		Runner.Run("press visualSettingsBtn");
		Assert.IsType<VisualSettingsWindow>(Current());
		// Index 0 of the dropdown is 1280x720. Full screen is expected to stay on.
		Runner.Run("choose resolutionDrp 0");
		var dump = Engine.Dump();
		Assert.Matches("resolutionDrp .* \"1280x720\"\n", dump);
		Assert.Matches("fullScreenChk .* on\n", dump);
		var log = new StringWriter();
		var stdout = Console.Out;
		Console.SetOut(log);
		try {
			Runner.Run("press applyBtn");
		} finally {
			Console.SetOut(stdout);
		}
		// The screen change is only seen in console output, so stdout is captured just for the
		// apply press.
		Assert.Contains("[screen] 1280x720 full screen on\n", log.ToString());
		Assert.IsType<ResolutionVerifyWindow>(Current());
		Assert.Equal(1280, Screen.width);
		// Applying opens the verify window with a 10-second countdown. The other tests expect the
		// screen to go back to 1920 wide afterwards.
		Assert.Equal("Reverting in 10...", Text("revertingLbl"));
	}

	[Fact]
	public void StartOpensSplashThenMainMenu() {
		Runner.Step(1);
		Assert.IsType<SplashWindow>(Current());
		Assert.True(CameraManager.instance.whiteCamera);
		Runner.Run("wait 1");
		Assert.False(CameraManager.instance.whiteCamera);
		var cached = AssetsManager.instance.GetComponentsInChildren<AssetManagerAutoReset>(true);
		// The 14 cached asset objects must exist but all be inactive once the splash has run for a
		// second.
		Assert.Equal(14, cached.Length);
		Assert.All(cached, e => Assert.False(e.gameObject.activeSelf));
		Runner.Run("wait 2");
		Assert.IsType<MainMenuWindow>(Current());
		Assert.Single(WindowManager.instance.GetCurrentWindows());
		Assert.Equal("MainMenu", AudioManager.instance.musicSource.clip.name);
		Assert.False(SceneManager.instance.IsInGame());
	}

	[Fact]
	public void LoadingShowsOnlyAfterThreeSecondsAndPulses() {
		var settings = ResourceSingleton<DoomstarSettings>.Instance;
		var storage = Steamworks.SteamSettings.remoteStorageDir;
		Steamworks.SteamSettings.remoteStorageDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		settings.platformType = DoomstarSettings.PlatformType.Steam;
		try {
			// Loading on Steam waits until Steam has woken.
			UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectsOfType<SteamManager>()[0]);
			Runner.Run("wait 3");
			var loadingGrp = ((SplashWindow)Current()).loadingGrp;
			Assert.False(loadingGrp.gameObject.activeSelf);
			// At 4.2 seconds the group is showing, while at 3 seconds it was still hidden.
			Runner.Run("wait 1.2");
			Assert.True(loadingGrp.gameObject.activeSelf);
			var alpha = loadingGrp.alpha;
			Runner.Step(3);
			// The alpha changes within three frames, which is how the pulse is detected.
			Assert.NotEqual(alpha, loadingGrp.alpha);
			// A new SteamManager lets the splash continue to the main menu.
			new GameObject("SteamManager").AddComponent<SteamManager>();
			Runner.Run("wait 2");
			Assert.IsType<MainMenuWindow>(Current());
		} finally {
			// Resets the settings to Itch rather than to their earlier value, and restores the
			// storage directory, because both are shared by other tests.
			settings.platformType = DoomstarSettings.PlatformType.Itch;
			Steamworks.SteamSettings.remoteStorageDir = storage;
		}
	}

	[Fact]
	public void EnterGameOpensTheMatchingBoardElseMainMenu() {
		Runner.Run("wait 3");
		// No game with id 42 exists yet, so the scene stays on the main menu and no Game is
		// created.
		SceneManager.instance.EnterGame("42");
		Runner.Run("wait 1");
		Assert.IsType<MainMenuWindow>(Current());
		Assert.Null(Game.instance);

		DoomstarUser.me.multiplayerGames.Add(new MultiplayerGameInfo{ id = 42, settings = FirstScenario() });
		SceneManager.instance.EnterGame("42");
		Runner.Run("wait 1");
		Assert.True(SceneManager.instance.IsInGame());
		Assert.False(Game.instance.isAIGame);
		Assert.Empty(WindowManager.instance.GetCurrentWindows());
	}

	[Fact]
	public void MainMenuOpensSinglePlayerAndOptions() {
		Runner.Run("wait 3");
		Runner.Run("press singlePlayerBtn");
		Assert.IsType<SinglePlayerMenuWindow>(Current());
		Runner.Run("wait 0.5");
		Runner.Run("press backBtn");
		Runner.Run("wait 0.5");
		Runner.Run("press optionsBtn");
		Assert.IsType<OptionsWindow>(Current());
		Runner.Run("wait 0.5");
		Runner.Run("press backBtn");
		Assert.IsType<MainMenuWindow>(Current());
		Runner.Run("wait 0.5");
		// Only the main menu's Window object is left, which shows that windows closed on the way
		// were destroyed.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Window>());
	}

	[Fact]
	public void CountdownRevertsAfterTenSeconds() {
		ApplyLowResolution();
		// 9.5 seconds into the countdown the label reads 1. One more second, 10.5 in total, passes
		// the limit and reverts.
		Runner.Run("wait 9.5");
		Assert.Equal("Reverting in 1...", Text("revertingLbl"));
		Assert.Equal(1280, Screen.width);
		Runner.Run("wait 1");
		Assert.Equal(1920, Screen.width);
		Assert.IsType<VisualSettingsWindow>(Current());
	}

	[Fact]
	public void RevertRestoresAtOnce() {
		ApplyLowResolution();
		Runner.Run("press revertBtn");
		Assert.Equal(1920, Screen.width);
		Assert.IsType<VisualSettingsWindow>(Current());
	}

	[Fact]
	public void KeepOpensOptionsAndClosingStopsTheCountdown() {
		ApplyLowResolution();
		// Closed just before the tenth second: the countdown must not revert while it animates out.
		Runner.Run("wait 9.8");
		Runner.Run("press keepBtn");
		Assert.IsType<OptionsWindow>(Current());
		Runner.Run("wait 1");
		Assert.Equal(1280, Screen.width);
		// At 10.8 seconds the width is still 1280, so keeping has stopped the revert.
		Assert.IsType<OptionsWindow>(Current());
		Assert.Single(WindowManager.instance.GetCurrentWindows());
	}

	[Fact]
	public void AlertOverlayClosesOnlyItself() {
		Runner.Run("wait 3");
		WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams{ title = "Hi", message = "There" });
		Runner.Run("wait 0.5");
		Assert.Equal(2, WindowManager.instance.GetCurrentWindows().Count);
		Assert.Equal("Hi", Text("titleLbl"));
		Assert.Equal("There", Text("messageLbl"));
		Runner.Run("press okBtn");
		Runner.Run("wait 1");
		Assert.IsType<MainMenuWindow>(Current());
		Assert.Single(WindowManager.instance.GetCurrentWindows());
		// The alert's OK button no longer exists, so looking it up throws.
		Assert.Throws<ArgumentException>(() => Runner.Find("okBtn"));
	}

	[Fact]
	public void EscapePausesOrCancelsAMoveAndQuitReturnsToMenu() {
		Runner.Run("wait 3");
		SceneManager.instance.CreateGame(FirstScenario());
		Runner.Run("wait 1");
		Runner.Run("key Escape");
		Assert.IsType<GamePausedWindow>(Current());
		Runner.Run("press resumeBtn");
		Assert.Empty(WindowManager.instance.GetCurrentWindows());

		var board = Game.instance.board;
		foreach(var e in board.GetUnplacedSelectionEntities(Player.me)) {
			// Every unplaced entity is placed on the first selection position, which ends the
			// setup phase so that a move can be built.
			board.PlaceEntityOnSelectionPosition(Player.me, e, board.GetSelectionPositions(Player.me)[0]);
		}
		var mover = Game.instance.GetValidBoardEntitiesToAct(Player.me)[0].boardEntity;
		Game.instance.AddTurnActionMove(mover, mover.GetPossibleActionMoves()[0]);
		// While a move is only added and not submitted, Escape cancels it instead of pausing.
		Runner.Run("key Escape");
		Assert.Null(Game.instance.currentTurnAction);
		Assert.Empty(WindowManager.instance.GetCurrentWindows());

		// Once submitted, the move is no longer cancelled: Escape pauses and it plays on.
		var move = mover.GetPossibleActionMoves()[0];
		Game.instance.AddTurnActionMove(mover, move);
		Game.instance.SubmitTurnAction();
		Runner.Run("wait 0.3");
		Runner.Run("key Escape");
		Assert.IsType<GamePausedWindow>(Current());
		// Two seconds under the pause window are enough for the submitted move to finish, which
		// the position check confirms.
		Runner.Run("wait 2");
		Assert.True(mover.position == move.endPosition);
		Runner.Run("press quitBtn");
		Runner.Run("wait 1");
		// Quitting destroys the Game and returns to the main menu.
		Assert.Null(Game.instance);
		Assert.IsType<MainMenuWindow>(Current());
	}
}
