using UnityEngine.UI;

/// <summary>Resume closes the window; quit ends the game and returns to the main menu.</summary>
public class GamePausedWindow : DoomstarWindow {

	public Button resumeBtn;
	public Button quitBtn;

	protected override void Enable() {
		base.Enable();
		resumeBtn.onClick.AddListener(CloseSelf);
		quitBtn.onClick.AddListener(DoQuit);
	}

	protected override void Disable() {
		base.Disable();
		resumeBtn.onClick.RemoveListener(CloseSelf);
		quitBtn.onClick.RemoveListener(DoQuit);
	}

	private void DoQuit() {
		SceneManager.instance.QuitGame();
	}
}
