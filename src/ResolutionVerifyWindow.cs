/*
 * Applies a requested screen resolution and counts down ten seconds before restoring the previous
 * one. ProcessOpen records the current size and fullscreen flag, applies the requested settings
 * and starts the countdown coroutine. Closing the window stops that coroutine. Revert, reached
 * from the timer or the revert button, restores the recorded values and opens the visual settings
 * window, while the keep button opens the options window instead.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using MiroRix.UI;



public class ResolutionVerifyWindow : DoomstarWindow
{
    public TMP_Text revertingLbl;

    private ResolutionVerifyWindowParams param = null;
    /// <summary>
    /// Handle of the running countdown, kept so ProcessClose can stop it; null until the window
    /// first opens.
    /// </summary>
    private Coroutine revertCo = null;

    private Resolution previousResolution;
    private bool previousIsFullScreen;

    private void DoClose()
    {
        if (SceneManager.instance.IsInGame())
        {
            CloseSelf();
        }
        else
        {
            WindowManager.instance.OpenWindow<MainMenuWindow>();
        }
    }

    IEnumerator RevertCo()
    {
        int i = 10;
        while (i > 0)
        {
            // Shows 10 down to 1, one second each, so Revert runs about ten seconds after opening.
            revertingLbl.text = "Reverting in " + i + "...";
            yield return new WaitForSeconds(1f);
            i--;
        }
        Revert();
    }

    private void Revert()
    {
        Screen.SetResolution(previousResolution.width, previousResolution.height, previousIsFullScreen);
        WindowManager.instance.OpenWindow<VisualSettingsWindow>();
    }


    protected override IEnumerator ProcessClose()
    {
        if(revertCo != null)
        {
            StopCoroutine(revertCo);
        }

        return base.ProcessClose();
    }

    protected override IEnumerator ProcessOpen(WindowParams parameters)
    {
        // Callers must pass a ResolutionVerifyWindowParams, since the cast yields null otherwise
        // and the settings read below need it.
        param = parameters as ResolutionVerifyWindowParams;

        // record old resolution for revert purposes
        previousResolution = new Resolution { width = Screen.width, height = Screen.height };
        // Captured before SetResolution so the revert target is the size in use when the window
        // opened.
        previousIsFullScreen = Screen.fullScreen;

        Screen.SetResolution(param.newResolution.width, param.newResolution.height,
            param.isFullScreen);


        revertCo = StartCoroutine(RevertCo());
        return base.ProcessOpen(parameters);
    }

    public void ClickRevert()
    {
        Revert();
    }

    public void ClickKeep()
    {
        WindowManager.instance.OpenWindow<OptionsWindow>();
    }
}
