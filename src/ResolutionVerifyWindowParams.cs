/*
 * The resolution and full-screen choice that VisualSettingsWindow's Apply passes on.
 */
using MiroRix.UI;
using UnityEngine;

public class ResolutionVerifyWindowParams : WindowParams {
	public Resolution newResolution;
	public bool isFullScreen;
}
