using UnityEngine;

/// <summary>
/// A component that collects various debugging actions that are generally nice to have during development
/// Not part of the asserts!
/// </summary>
public class DebugActions : MonoBehaviour
{
	public GameObject sceneSelectionPrefab;
	const float CLICK_TIMEOUT = 0.3f;

	void Update()
	{
		CheckDebugKeys();
	}

	int clickCount;
	float clickCountTimeout = -1;

	/// <summary>
	/// These conditionals drop the method and every call to it from builds without DEBUG or
	/// DEVELOPMENT_BUILD.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	private void CheckDebugKeys()
	{
		// Skip if the feedback form is active (prevents keyboad input for the forms input fields)
		if (SingletonBehavior<FeedbackForm>.Instance != null)
		{
			return;
		}

		// In the editor the reload flag passed is true, elsewhere false.
		if (Input.GetKeyDown(KeyCode.R))
		{
			GameController.LevelList.ReloadLevel(Application.isEditor);
		}

		if (Input.GetKeyDown(KeyCode.LeftControl))
		{
			// timeScale.x is the slow-motion factor, for example 0.1 runs the game at a tenth of
			// normal speed.
			Time.timeScale = timeScale[0];
		}
		// More than five touches speeds up; exactly five restores normal speed in the block below.
		if (Input.GetKeyDown(KeyCode.LeftShift) || Input.touchCount > 5)
		{
			Time.timeScale = timeScale[1];
		}
		// Releasing either modifier key resets the scale to 1, even while the other is still held.
		if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.LeftControl) || Input.touchCount == 5)
		{
			Time.timeScale = 1;
		}

		// Load scene
		if (Input.GetKey(KeyCode.L))
		{
			// While L is held, digits 1 to 9 load the level numbered by the digit, for example
			// Alpha3 minus Alpha0 gives 3.
			for (KeyCode keyCode = KeyCode.Alpha1; keyCode <= KeyCode.Alpha9; keyCode++)
			{
				if (Input.GetKeyDown(keyCode))
				{
					GameController.LevelList.LoadLevel(GameController.LevelList.GetLevelName(keyCode - KeyCode.Alpha0), false);
				}
			}
			if (Input.GetKeyDown(KeyCode.LeftArrow))
			{
				GameController.LevelList.LoadPreviousLevel();
			}
			else if (Input.GetKeyDown(KeyCode.RightArrow))
			{
				GameController.LevelList.LoadNextLevel();
			}
		}

		if (Input.GetKeyDown(KeyCode.M))
		{
			GameState.MusicEnabled = !GameState.MusicEnabled;
		}
	}

	/// <summary>
	/// Fraction of the screen, measured from the top right corner, in which a double tap opens the
	/// scene selection.
	/// </summary>
	public float maxOffset = 0.3f;
	public Vector2 timeScale = new Vector2(0.1f, 3);	
	GameObject sceneSelection;

	/// <summary>
	/// No caller of this method appears in this class, and it compiles away outside debug builds.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	private void OnTap(Vector2 position) {
		// The timeout is recorded in unscaled time so slow motion does not change it; a tap after
		// it starts a new count.
		if (Time.unscaledTime > clickCountTimeout)
			clickCount = 0;
		clickCountTimeout = Time.unscaledTime + CLICK_TIMEOUT;
		clickCount++;

		// Normalised to 0..1, so with maxOffset 0.3 a tap at 80% width and 90% height on the
		// second tap qualifies.
		var relativePosition = position;
		relativePosition.x /= Screen.width;
		relativePosition.y /= Screen.height;

		if (clickCount == 2
			&& relativePosition.x >= 1 - maxOffset
			&& relativePosition.y >= 1 - maxOffset
			&& sceneSelection == null)
		{
			// The feedback form is removed first because its presence blocks the debug keys.
			if (SingletonBehavior<FeedbackForm>.Instance != null) {
				Destroy (SingletonBehavior<FeedbackForm>.Instance.gameObject);
			}
			sceneSelection = Instantiate(sceneSelectionPrefab);
		}
	}
}
