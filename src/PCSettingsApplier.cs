/*
 * Gathers every PCSettings in the scene and tracks which ones differ from the current game
 * settings, showing the apply and cancel buttons only while at least one differs. Applying builds
 * a new GameState.Settings from all PCSettings, keeps the current settings in oldSettings and then
 * applies the new ones. If size, refresh rate or fullscreen changed, a confirmation panel runs a
 * 15-second realtime countdown. Enter or approval keeps the change, while Escape, disabling the
 * component or the countdown running out restores oldSettings and resets every PCSettings. Start
 * must run before any change or apply, because it fills settingsArray and changedSettings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityDebugger;
using Platform.Native;


// Keeps track of, applies and reverts PCSetting changes. 
public class PCSettingsApplier : MonoBehaviour
{
	public GameObject cancelButton;
	public GameObject applyButton;
	public GameObject resetScreenPanel;
	public Animator mainMenuAnimator;

	[HideInInspector]
	public UnityEvent showApplyButtons = new UnityEvent();
	[HideInInspector]
	public UnityEvent hideApplyButtons = new UnityEvent();
	/// <summary>
	/// Filled once in Start, so PCSettings created later are neither tracked nor applied.
	/// </summary>
	private PCSettings[] settingsArray;

	/// <summary>
	/// Snapshot taken just before applying, which CancelScreenSettings restores.
	/// </summary>
	private GameState.Settings oldSettings;
	/// <summary>
	/// One flag per setting type, true while that UI value differs from the current settings; the
	/// buttons show while any flag is true.
	/// </summary>
	private Dictionary<PCSettings.Type, bool> changedSettings;
	/// <summary>
	/// Non-null only while the confirmation countdown is running.
	/// </summary>
	private Coroutine resetScreenRoutine = null;

	/// <summary>
	/// Use this for initialization.
	/// </summary>
	void Start()
	{

		// Add the button listeners.
		if (cancelButton != null) {
			Button btn = cancelButton.GetComponent<Button>();
			if (btn != null) {
				btn.onClick.AddListener(OnCancel);
			}
		}
		if (applyButton != null) {
			Button btn = applyButton.GetComponent<Button>();
			if (btn != null) {
				btn.onClick.AddListener(OnApply);
			}
		}

		// Hide buttons at the start.
		HideApplyButtons();

		// Get PCSetting and add listeners.
		settingsArray = FindObjectsOfType<PCSettings>();
		changedSettings = new Dictionary<PCSettings.Type, bool>(settingsArray.Length);
		for (int i = 0; i < settingsArray.Length; i++) {
			settingsArray[i].changed.AddListener(OnSettingChanged);
			// Each type may appear once, since Dictionary.Add throws on a repeated key.
			changedSettings.Add(settingsArray[i].type, false);
		}
	}
	private void OnEnable()
	{
		// OnEnable runs before Start on first activation, so both references are checked before
		// hiding.
		if ( cancelButton != null && applyButton != null ) {
			HideApplyButtons();
		}
	}

	void Update()
	{
		// While the panel is up, Escape reverts and Enter keeps the mode; otherwise the keys act
		// only when the matching button is visible.
		if ( resetScreenPanel.activeSelf ) {
			if ( PlatformInput.EscapePressed ) {
				CancelScreenSettings();
			}
			if ( PlatformInput.EnterPressed ) {
				ApproveScreenSettings();
			}
		} else {
			if ( PlatformInput.EscapePressed && cancelButton.activeSelf ) {
				OnCancel();
			}
			if ( PlatformInput.EnterPressed && applyButton.activeSelf ) {
				OnApply();
			}
		}
	}

	public bool CapturesKeyInput()
	{
		// The cancel button stands for both buttons, because they are always shown and hidden
		// together.
		return resetScreenPanel.activeSelf || cancelButton.activeSelf;
	}

	void OnDisable()
	{
		// Leaving the menu mid-countdown reverts rather than keeping an unconfirmed mode.
		if ( resetScreenRoutine != null) {
			CancelScreenSettings();
		}
	}

	/// <summary>
	/// Cancels changes and hides buttons.
	/// </summary>
	private void OnCancel()
	{
		ResetSettings();
		HideApplyButtons();
	}

	/// <summary>
	/// Applies any changed PCSetting.
	/// </summary>
	private void OnApply()
	{
		GameState.Settings newSettings = new GameState.Settings();

		// Each field is filled from its matching PCSettings; types outside the switch are ignored.
		for (int i = 0; i < settingsArray.Length; i++) {
			PCSettings setting = settingsArray[i];
			switch (setting.type) {
				case PCSettings.Type.Music:
					newSettings.musicVolume = setting.volume;
					break;
				case PCSettings.Type.SoundEffects:
					newSettings.sfxVolume = setting.volume;
					break;
				case PCSettings.Type.Resolution:
					newSettings.resolution.SetFromResolution(setting.resolution);
					break;
				case PCSettings.Type.Fullscreen:
					newSettings.fullScreen = setting.fullScreen;
					break;
				case PCSettings.Type.VSync:
					newSettings.vSync = setting.vSync;
					break;
				case PCSettings.Type.AntiAliasing:
					newSettings.AntiAliasing = setting.antiAliasing;
					break;
				default:
					break;
			}
		}

		// Taken before ApplySettings so that a later cancel can restore it.
		oldSettings = GameState.CurrentSettings();
		GameState.ApplySettings(newSettings);

		// Hide buttons when settings have been applied.
		HideApplyButtons();


		// for resolution settings, we show screen reset screen
		if (newSettings.resolution.width != oldSettings.resolution.width ||
           newSettings.resolution.height != oldSettings.resolution.height ||
		    newSettings.resolution.refreshRate != oldSettings.resolution.refreshRate ||
			newSettings.fullScreen != oldSettings.fullScreen) {

			Debugger.Log("showing apply buttons.");
			Debugger.Log("NEW settings: " + newSettings.resolution.width + " x " + newSettings.resolution.height + " @ " + newSettings.resolution.refreshRate + ". fullscreen: " + newSettings.fullScreen);
			Debugger.Log("OLD settings: " + oldSettings.resolution.width + " x " + oldSettings.resolution.height + " @ " + oldSettings.resolution.refreshRate + ". fullscreen: " + oldSettings.fullScreen);


			// Display the reset screen
			if (resetScreenPanel != null) {
				resetScreenPanel.SetActive(true);

				// Stops an earlier countdown so that only one timer can revert.
				if (resetScreenRoutine != null) {
					StopCoroutine(resetScreenRoutine);
				}
				resetScreenRoutine = StartCoroutine(ResetScreenTimer());
			}
		}
	}

	/// <summary>
	/// Cycles through changed PCSettings. Shows apply buttons if a PCSetting has changed.
	/// </summary>
	/// <param name="setting">Setting.</param>
	private void OnSettingChanged(PCSettings setting)
	{
		// Display wether or not this setting has changed
		GameState.Settings settingsToCheck = GameState.CurrentSettings();
		bool hasChanged = false;
		switch (setting.type) {
			case PCSettings.Type.Music:
                // Volume types return before touching their flags, so they stay false from Start
                // and volume changes never show the buttons.
                return;
			case PCSettings.Type.SoundEffects:
                return;
			case PCSettings.Type.Resolution:
				if (!settingsToCheck.resolution.Equals(setting.resolution)) {
					hasChanged = true;
				}
				break;
			case PCSettings.Type.Fullscreen:
				if (settingsToCheck.fullScreen != setting.fullScreen) {
					hasChanged = true;
				}
				break;
			case PCSettings.Type.VSync:
				if (settingsToCheck.vSync != setting.vSync) {
					hasChanged = true;
				}
				break;
			case PCSettings.Type.AntiAliasing:
				if (settingsToCheck.AntiAliasing != setting.antiAliasing) {
					hasChanged = true;
				}
				break;
			default:
				break;
		}
        if (changedSettings.ContainsKey(setting.type)) {
            changedSettings[setting.type] = hasChanged;
        }
        else {
            // Adds types that were not seen in Start.
            changedSettings.Add(setting.type, hasChanged);
        }


		// Loop through settings and check if there are any changed ones, in this case show our buttons
		int changedCount = 0;
		// All flags are counted, so the buttons stay up while any other type is still pending.
		foreach (KeyValuePair<PCSettings.Type, bool> pair in changedSettings) {
			if (pair.Value) {
				Debugger.Log("setting " + pair.Key + " has been changed");
				changedCount++;
			}
		}
		Debugger.Log("changedCount is " + changedCount);
		if (changedCount > 0) {
			ShowApplyButtons();
		} else {
			HideApplyButtons();
		}
	}


	/// <summary>
	/// Shows the apply/cancel buttons.
	/// </summary>
	private void ShowApplyButtons()
	{
		cancelButton.SetActive(true);
		applyButton.SetActive(true);
	}

	/// <summary>
	/// Hides the apply/cancel buttons.
	/// </summary>
	private void HideApplyButtons()
	{
		cancelButton.SetActive(false);
		applyButton.SetActive(false);
	}

	public void ApproveScreenSettings()
	{
		// Stopping the countdown first keeps it from reverting the newly confirmed mode.
		StopCoroutine(resetScreenRoutine);
		resetScreenRoutine = null;
		if (resetScreenPanel != null) {
			resetScreenPanel.SetActive(false);
		}

		if (SingletonBehavior<GameController>.Instance) {
			SingletonBehavior<GameController>.Instance.AnnouceCameraChanged();
		}
	}

	public void CancelScreenSettings()
	{
		if (resetScreenPanel != null) {
			resetScreenPanel.SetActive(false);
		}

		// Clearing the routine lets OnDisable skip a second revert.
		StopCoroutine(resetScreenRoutine);
		resetScreenRoutine = null;
		GameState.ApplySettings(oldSettings);
		// Brings the UI controls back in line after the old settings are reapplied.
		ResetSettings();
	}

	private void ResetSettings()
	{
		for (int i = 0; i < settingsArray.Length; i++) {
			PCSettings setting = settingsArray[i];
			// Each PCSettings decides for itself what it resets to.
			setting.ResetContent();
		}
	}

	IEnumerator ResetScreenTimer()
	{
		// Counts 15 down to 1 with one text update per real second, so it keeps running when
		// Time.timeScale is 0.
		int timer = 15;
		Transform question = resetScreenPanel.transform.Find("Question");
		if (question != null) {
			Text textPanel = question.GetComponent<Text>();
			if (textPanel != null) {
				while (timer > 0) {
					textPanel.text = "Does this screen resolution work? \n Resetting in " + timer + " seconds";
					yield return new WaitForSecondsRealtime(1);
					timer--;
				}
			}
		}

		// If the Question child or its Text is missing, the revert happens immediately, without
		// waiting.
		CancelScreenSettings();
	}
}
