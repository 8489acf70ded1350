/*
 * Runs the main menu. Start initialises game state with the audio mixer, finds the level buttons
 * below this object and enables only those up to the first unfinished level. A level button needs
 * two taps: the first marks it selected, and the second, once its animation has finished, starts
 * the fade and the level load. Escape returns from the settings or info screen to the main screen,
 * or quits from the main screen, unless a settings applier is capturing key input. Five calls to
 * UnlockAllLevels unlock every level and refresh the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class MainMenuController : MonoBehaviour
{
    public AudioMixer mainMix;
    public LevelList levelList;

    LevelButton[]   levelButtons;
    Button[]        buttons;
    Animator[]      levelAnimators;
    Animator        mainMenuAnimator;

    FadeImageAlpha      fade;
    FadeAudioParameter  fadeAudio;
    LoadLevel           loadLevel;

    GameObject          fadeOverlay;

    int unlockCheatTapCount = 0;

    /// <summary>
    /// Hashed once so Update can compare them with the animator's current state and set the Main
    /// trigger without string lookups.
    /// </summary>
    static int settingsID = Animator.StringToHash("Settings");
    static int infoID = Animator.StringToHash("Info");
    static int mainID = Animator.StringToHash("Main");

    PCSettingsApplier pcSettingsApplier;

    void Start()
    {
        GameState.Initialize(mainMix);
        
        fade            = GetComponent<FadeImageAlpha>();
        fadeAudio       = GetComponent<FadeAudioParameter>();
        loadLevel       = GetComponent<LoadLevel>();

        levelButtons    = transform.GetComponentsInChildren<LevelButton>();

        // Clamped to at least 1 so level 1 is always playable; a result of 0 still enables the
        // button numbered 1.
        int lastLevel = Mathf.Max(1, levelList.FirstUnfinishedLevelNumber());

        buttons = new Button[levelButtons.Length];
        levelAnimators = new Animator[levelButtons.Length];

        for (int i = 0; i < levelButtons.Length; i++)
        {
            buttons[i] = levelButtons[i].GetComponent<Button>();
            // With lastLevel 3, the buttons for levels 1 to 3 are interactable and higher ones are
            // not.
            buttons[i].interactable = levelButtons[i].levelNumber <= lastLevel;
            levelAnimators[i] = levelButtons[i].GetComponent<Animator>();
        }

        pcSettingsApplier = GameObject.FindObjectOfType<PCSettingsApplier>();
        
        mainMenuAnimator = GetComponent<Animator>();

        unlockCheatTapCount = 0;
    }
    
    void Update()
    {
        if(Platform.Native.PlatformInput.EscapePressed)
        {
            AnimatorStateInfo info = mainMenuAnimator.GetCurrentAnimatorStateInfo(0);

            // Looked up again here because it may not have existed when Start ran.
            if (pcSettingsApplier == null)
                pcSettingsApplier = GameObject.FindObjectOfType<PCSettingsApplier>();

            // Lets a settings screen that is capturing keys consume Escape instead of the menu
            // navigating or quitting.
            if (pcSettingsApplier != null && pcSettingsApplier.CapturesKeyInput())
                return;

            if (info.shortNameHash == settingsID || info.shortNameHash == infoID)
            {
                mainMenuAnimator.SetTrigger(mainID);
            }
            else if(info.shortNameHash == mainID)
            {
                Application.Quit();
            }
        }
    }

    public void SetLevelButtonSelected(Button button)
    {
        Animator animator = button.GetComponent<Animator>();
        
        if (animator.GetBool("Selected"))
        {
            //stings because Unity doesn't recognize the labeled hash number of the Animator as integer

            AnimatorStateInfo current = animator.GetCurrentAnimatorStateInfo(0);
            // Ignores the second tap until the selection animation reaches normalized time 1.
            if (current.normalizedTime < 1f)
                return;

            // Level numbers are 1-based, so level 1 maps to startLevelIndex itself and level 4 to
            // startLevelIndex + 3.
            int index = levelList.startLevelIndex + (button.GetComponent<LevelButton>().levelNumber - 1);

            if (fade != null)
                fade.StartFade();

            if (fadeAudio != null)
                fadeAudio.Apply();

            // When a LoadLevel component is present it only receives the index here; otherwise the
            // level list loads the level directly.
            if (loadLevel != null)
                loadLevel.index = index;
            else
                levelList.LoadLevel(index);
        }
        else
        {
            // Clears every other selection first, so only one level button is selected at a time.
            UnselectAllButtons();
            animator.SetBool("Selected", true);
        }
    }

    void UnselectAllButtons()
    {
        for (int i = 0; i < levelAnimators.Length; i++)
        {
            levelAnimators[i].SetBool("Selected", false);
        }
    }
    
    
    public void UnlockAllLevels()
    {
        // The counter is not reset after reaching 5, so every later call unlocks again and
        // refreshes the buttons.
        if (++unlockCheatTapCount >= 5)
        {
            GameState.UnlockAllLevels();
            
            int lastLevel = Mathf.Max(1, levelList.FirstUnfinishedLevelNumber());
            // Fetched again so the refresh covers the buttons currently below this transform.
            levelButtons = transform.GetComponentsInChildren<LevelButton>();
            for (int i = 0; i < levelButtons.Length; i++)
            {
                levelButtons[i].GetComponent<Button>().interactable = levelButtons[i].levelNumber <= lastLevel;
            }
 
        }
    }
    
    public void Quit()
    {
        GameState.SaveGameState();
        
        Application.Quit();
    }
}
