using UnityEngine;

public class PauseMenu : MonoBehaviour {

    private Animator pauseAnimator;
    /// <summary>
    /// Hashed once and shared, so lookups do not rehash strings each frame.
    /// </summary>
    private static int exitPanelID = Animator.StringToHash("exit panel");
    private static int pausePanelID = Animator.StringToHash("pause panel");
    private static int settingsID = Animator.StringToHash("settings");


    private Canvas uiCanvas;

    private PCSettingsApplier pcSettingsApplier;

	// Use this for initialization
	void Start () {
        pauseAnimator = GetComponent<Animator>();
        Transform UIParent = transform.parent;
        if (UIParent != null)
        {
            uiCanvas = UIParent.GetComponent<Canvas>();
            if (uiCanvas != null)
            {
                // Canvas starts hidden. The Shown/Hidden callbacks toggle it later.
                uiCanvas.enabled = false;
            }
        }

        pcSettingsApplier = FindObjectOfType<PCSettingsApplier>();
    }
	
	// Update is called once per frame
	void Update () {
        if (Platform.Native.PlatformInput.EscapePressed)
        {
            // Searched again each press until found, so an applier created after Start is still
            // picked up.
            if (pcSettingsApplier == null)
            {
                pcSettingsApplier = FindObjectOfType<PCSettingsApplier>();
            }
            // One level closes per press: exit panel, then settings, then pause panel. Only when
            // all are closed does the pause panel open.
            if (pcSettingsApplier != null && pcSettingsApplier.CapturesKeyInput())
            {
                // Do not interpret anything(!) for the exit/pause/settings menu as the ESC key has already been captured by the PC settings UI.
                // Otherwise, if this is, for example, processed by the exit or the settings menu, it might be deactivated in the same frame as it has
                // been activated.
            } else if (pauseAnimator.GetBool(exitPanelID)) {
                pauseAnimator.SetBool(exitPanelID, false);
            } else if (pauseAnimator.GetBool(settingsID)) {
            pauseAnimator.SetBool(settingsID, false);
            } else if (pauseAnimator.GetBool(pausePanelID)) {
                pauseAnimator.SetBool(pausePanelID, false);
            } else if (!pauseAnimator.GetBool(pausePanelID)) {
                pauseAnimator.SetBool(pausePanelID, true);
            }
        }
	}

    public void OnPauseButtonShown() {
        // Skipped when the parent has no Canvas.
        if (uiCanvas != null)
        {
            uiCanvas.enabled = true;
        }
    }
    public void OnPauseButtonHidden() {
        if (uiCanvas != null)
        {
            uiCanvas.enabled = false;
        }
    }
    public void OnPausePanelShown() {
        if (uiCanvas != null)
        {
            uiCanvas.enabled = true;
        }
    }
    public void OnPausePanelHidden() {
        if (uiCanvas != null)
        {
            uiCanvas.enabled = false;
        }
    }

}
