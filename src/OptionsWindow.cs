/*
 * The options window: Visual Settings and Back each close all open windows and open
 * VisualSettingsWindow or MainMenuWindow in their place, and the listeners exist only while the
 * window is enabled.
 */
using MiroRix.UI;
using UnityEngine.UI;

public class OptionsWindow : DoomstarWindow {

	public Button visualSettingsBtn;
	public Button backBtn;

	protected override void Enable() {
		base.Enable();
		visualSettingsBtn.onClick.AddListener(DoVisualSettings);
		backBtn.onClick.AddListener(DoBack);
	}

	protected override void Disable() {
		base.Disable();
		visualSettingsBtn.onClick.RemoveListener(DoVisualSettings);
		backBtn.onClick.RemoveListener(DoBack);
	}

	private void DoVisualSettings() {
		WindowManager.instance.OpenWindow<VisualSettingsWindow>();
	}

	private void DoBack() {
		WindowManager.instance.OpenWindow<MainMenuWindow>();
	}
}
