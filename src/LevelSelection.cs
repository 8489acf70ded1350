using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Debug menu that fills existing level and checkpoint buttons and hides the ones left over.
/// </summary>
public class LevelSelection : MonoBehaviour {

	public LevelList levelList;

	void Start ()
	{
		string[] levelNames = levelList.List;

		/*-----------*
		 * Set levels:
		 * ------------*/
		Transform levelButtons = transform.Find("Levels");
		int levelCount = levelNames.Length;
		// Loop through the buttons
		for (int i = 0; i < levelButtons.childCount; i++)
		{
			Transform child = levelButtons.GetChild(i);
			// Buttons start at startLevelIndex, so button 0 maps to that level rather than to
			// level 0.
			int levelIndex = i + levelList.startLevelIndex;

			// Setup button
			if (levelIndex < levelCount)
			{
				// Assign an instance variable so the closure sees the constant value
				Button button = child.GetComponent<Button>();
				// levelIndex is declared inside the loop, so each listener keeps its own copy of
				// the index.
				button.onClick.AddListener(() => {
					levelList.LoadLevel(levelIndex, false);
				});

				// Set text
				Text buttonText = child.transform.Find("Text").GetComponent<Text>();
				// The fallback text is never used here because levelIndex is already below
				// levelCount.
				buttonText.text = levelNames != null && levelIndex < levelCount ? levelNames[levelIndex] : "Level " + levelIndex;

				// Mark current scene
				Image image = child.GetComponent<Image>();
				// Green marks the active scene, compared by build index against the list index.
				image.color = SceneManager.GetActiveScene().buildIndex == levelIndex ? Color.green : Color.white;
			}
			// Hide obsolete button
			else
			{
				child.gameObject.SetActive(false);
			}
		}

		/*--------------*
		 * Set check points:
		 * ---------------*/
		Transform checkPointButtons = transform.Find("Checkpoints");
		// Find checkpoints
		CameraTarget[] checkPoints = SingletonBehavior<CameraTargetJump>.Instance == null
		? FindObjectsOfType<CameraTarget>()
		: SingletonBehavior<CameraTargetJump>.Instance.CameraTargets;

		// Loop through the buttons
		for (int i = 0; i < checkPointButtons.childCount; i++)
		{
			// Checkpoints come from the jump singleton when it exists, otherwise from every
			// CameraTarget in the scene.
			Transform child = checkPointButtons.GetChild(i);

			// Setup button
			if (i < checkPoints.Length)
			{

				Button button = child.GetComponent<Button>();
				// Jump to the checkpoint
				button.onClick.AddListener(checkPoints[i].JumpTo);
				// Send jump event
				if (SingletonBehavior<CameraTargetJump>.Instance != null) {
					// Listeners run in the order added: jump, then the jump event, then hiding the
					// menu.
					button.onClick.AddListener(SingletonBehavior<CameraTargetJump>.Instance.SendOnJump);
				}
				// Hide menu after jump
				button.onClick.AddListener(HideMenu);

				// Set text
				Text buttonText = child.transform.Find("Text").GetComponent<Text>();
				// Numbering starts at 1; a star marks checkpoints that have a character spline.
				string name = (i + 1).ToString() + (checkPoints[i].characterSpline == null
					? string.Empty
					: "*");
				buttonText.text = name;
			}
			// Hide obsolete button
			else
			{
				child.gameObject.SetActive(false);
			}
		}

		// The system cursor stays visible while the menu is open and is turned off again in
		// HideMenu.
		AnimatedCursor.SystemCursor(true);
	}

    public void HideMenu()
    {
        AnimatedCursor.SystemCursor(false);
        Destroy(gameObject);
    }
}
