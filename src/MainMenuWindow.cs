using MiroRix.UI;
using UnityEngine.UI;

public class MainMenuWindow : DoomstarWindow {

	public Button singlePlayerBtn;
	public Button optionsBtn;

	protected override void Enable() {
		base.Enable();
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
