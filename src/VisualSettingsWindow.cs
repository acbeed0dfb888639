/*
 * Builds the resolution dropdown from a fixed table of four sizes each time the window opens,
 * preselecting the current screen size; Apply and Back each replace all open windows.
 */
using System.Collections;
using System.Collections.Generic;
using MiroRix.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the resolutions to choose from; Apply opens ResolutionVerifyWindow, which sets the chosen
/// one and reverts it unless it is kept.
/// </summary>
public class VisualSettingsWindow : DoomstarWindow {

	public Dropdown resolutionDrp;
	public Toggle fullScreenChk;
	public Button applyBtn;
	public Button backBtn;

	/// <summary>
	/// Each row is width, then height, and a dropdown index is a row index here.
	/// </summary>
	private static readonly int[,] sizes = {{1280, 720}, {1600, 900}, {1920, 1080}, {2560, 1440}};

	protected override void Enable() {
		base.Enable();
		applyBtn.onClick.AddListener(DoApply);
		backBtn.onClick.AddListener(DoBack);
	}

	protected override void Disable() {
		base.Disable();
		applyBtn.onClick.RemoveListener(DoApply);
		backBtn.onClick.RemoveListener(DoBack);
	}

	protected override IEnumerator ProcessOpen(WindowParams parameters) {
		resolutionDrp.options = new List<Dropdown.OptionData>();
		for(var i = 0; i < sizes.GetLength(0); i++) {
			resolutionDrp.options.Add(new Dropdown.OptionData{ text = sizes[i, 0] + "x" + sizes[i, 1] });
			// A screen size not in the table matches no row and leaves the dropdown's value as it
			// was; 1366x768, for example, selects nothing.
			if(sizes[i, 0] == Screen.currentResolution.width && sizes[i, 1] == Screen.currentResolution.height) {
				resolutionDrp.value = i;
			}
		}
		fullScreenChk.isOn = Screen.fullScreen;
		return base.ProcessOpen(parameters);
	}

	private void DoApply() {
		// Reads the row at the dropdown's value, so value 2 gives 1920x1080. The resolution is
		// only passed on; this window does not change the screen.
		var resolution = new Resolution{ width = sizes[resolutionDrp.value, 0], height = sizes[resolutionDrp.value, 1] };
		WindowManager.instance.OpenWindow<ResolutionVerifyWindow>(new ResolutionVerifyWindowParams{ newResolution = resolution, isFullScreen = fullScreenChk.isOn });
	}

	private void DoBack() {
		WindowManager.instance.OpenWindow<OptionsWindow>();
	}
}
