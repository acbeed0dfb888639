/*
 * The main menu window: Single Player and Options each close all open windows and open their own
 * window in place, and the update label is visible only when the settings asset flags an update.
 */
using MiroRix.UI;
using TMPro;
using UnityEngine.UI;

public class MainMenuWindow : DoomstarWindow {

	public Button singlePlayerBtn;
	public Button optionsBtn;
	// Shown when SplashWindow's update check found a newer version.
	public TMP_Text updateLbl;

	protected override void Enable() {
		base.Enable();
		updateLbl.gameObject.SetActive(ResourceSingleton<DoomstarSettings>.Instance.isUpdateAvailable);
		// These listeners are removed again in Disable, so re-enabling the window adds no second
		// listener.
		singlePlayerBtn.onClick.AddListener(DoSinglePlayer);
		optionsBtn.onClick.AddListener(DoOptions);
	}

	protected override void Disable() {
		base.Disable();
		singlePlayerBtn.onClick.RemoveListener(DoSinglePlayer);
		optionsBtn.onClick.RemoveListener(DoOptions);
	}

	private void DoSinglePlayer() {
		WindowManager.instance.OpenWindow<SinglePlayerMenuWindow>();
	}

	private void DoOptions() {
		WindowManager.instance.OpenWindow<OptionsWindow>();
	}
}
