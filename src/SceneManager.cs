using MiroRix.UI;
using UnityEngine;

/// <summary>
/// The program's start: opens the splash. Starts games against the AI or of an online match, and
/// returns to the main menu when a game is quit.
/// </summary>
public class SceneManager : MonoBehaviour {

	public static SceneManager instance;

	void Awake() {
		instance = this;
	}

	void Start() {
		WindowManager.instance.OpenWindow<SplashWindow>();
	}

	public void CreateGame(GameSettings settings) {
		StartGame(settings, true);
	}

	/// <summary>Opens the board of the matching online match; the remote side stays idle here.</summary>
	public void EnterGame(string sessionId) {
		var gameInfo = DoomstarUser.me.multiplayerGames.Find(g => g.id.ToString() == sessionId);
		if(gameInfo == null) {
			WindowManager.instance.OpenWindow<MainMenuWindow>();
			return;
		}
		StartGame(gameInfo.settings, false);
	}

	private void StartGame(GameSettings settings, bool isAIGame) {
		WindowManager.instance.CloseAllWindows();
		Game.Create(settings, isAIGame);
	}

	public bool IsInGame() {
		return Game.instance != null;
	}

	public void QuitGame() {
		AILogic.ResetDialogue();
		Game.Quit();
		WindowManager.instance.OpenWindow<MainMenuWindow>();
	}
}
