/*
 * Drives the level flow, the main menu, the save store and the in-level session hub through a
 * fresh test host. Every test starts from Fresh.Start, whose returned folder holds the
 * GameState.omj that the save checks read back. Most tests then boot into the saved level and
 * build a level game controller around the returned level list. Scene loads run over many frames,
 * so each load is followed by enough frames for the fade and the load to finish before the active
 * scene name is checked. Progress and current level are read both through the static GameState and
 * from the saved file, so a file check also proves the write happened.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelsTests
{
    // ---- Job 3: levels and progress ----

    [Fact]
    public void NextLevelButtonReportsCompletionSavesProgressAndLoadsTheNextScene()
    {
        string folder = Fresh.Start();
        var list = Fresh.BootIntoTheSavedLevel();
        var controller = Fresh.LevelGameController(list);
        int finished = 0;
        // Counting listener calls proves the completion event fires exactly once for one button
        // press, not once per frame of the load.
        controller.levelFinished.AddListener(() => finished++);
        var load = new GameObject("Next Button").AddComponent<LoadLevel>();
        // The flag makes the button report the level as finished through the controller, which is
        // what the finished count and the saved levelProgress of 1 check below.
        load.sendCompletionEvent = true;
        // One frame lets the newly added components start before the button is pressed.
        Fresh.Frames(1);

        load.LoadNextLevel();
        // 300 frames cover the fade and the scene load; an earlier check would still see the first
        // scene.
        Fresh.Frames(300);

        // Finishing level 1 raises levelProgress to 1, and loading level 2 stores currentLevel 2,
        // so the event count, the active scene and the file have all moved on by one.
        Assert.Equal(1, finished);
        Assert.Equal("02 River", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Fresh.SavedGameState(folder).levelProgress);
        Assert.Equal(2, Fresh.SavedGameState(folder).currentLevel);
    }

    [Fact]
    public void TapsOnTheWinCanvasAndOnTheLastLevelLoadTheNextLevel()
    {
        Fresh.Start();
        var list = Fresh.BootIntoTheSavedLevel();
        Fresh.LevelGameController(list);
        var canvasObject = new GameObject("WinCanvas");
        var canvas = canvasObject.AddComponent<Canvas>();
        // The win canvas starts hidden, so the first tap must be ignored.
        canvas.enabled = false;
        canvasObject.AddComponent<TapToContinue>();
        Fresh.Frames(1);

        // A tap while the canvas is disabled does nothing: after 300 frames the scene is still the
        // first level.
        Fresh.Tap();
        Fresh.Frames(300);
        Assert.Equal("01 Meadow", SceneManager.GetActiveScene().name);

        // Once the canvas shows, the same tap advances to the second level.
        canvas.enabled = true;
        Fresh.Tap();
        Fresh.Frames(300);
        Assert.Equal("02 River", SceneManager.GetActiveScene().name);

        // From the last scene in the build list, the next level wraps to the start level.
        list.LoadLevel("04 Ending");
        Fresh.Frames(300);
        // Each loaded scene needs its own level game controller, so one is built again around the
        // same list before the tap component is added.
        Fresh.LevelGameController(list);
        new GameObject("Tap").AddComponent<LoadNextLevelOnTap>();
        Fresh.Frames(1);
        Fresh.Tap();
        Fresh.Frames(300);
        Assert.Equal("01 Meadow", SceneManager.GetActiveScene().name);
        // GameState follows the wrap, so the stored current level is back to 1.
        Assert.Equal(1, GameState.CurrentLevel);
    }

    [Fact]
    public void FadeColoursFollowTheLevel()
    {
        Fresh.Start();
        var list = Fresh.BootIntoTheSavedLevel();
        // levelColors is indexed by level number here: entry 1 belongs to the first level and
        // entry 2 to the second.
        list.levelColors[1].colorIn = Color.red;
        list.levelColors[1].colorOut = Color.blue;
        list.levelColors[2].colorIn = Color.green;
        Fresh.LevelGameController(list);
        var fadeIn = new GameObject("Fade In").AddComponent<Image>();
        // The fade-in image takes the level's in colour; the fade-out image keeps the default
        // mode, which the assertion below shows to be the out colour.
        fadeIn.gameObject.AddComponent<PickLevelColor>().inOrOut = PickLevelColor.LevelColorMode.colorIn;
        var fadeOut = new GameObject("Fade Out").AddComponent<Image>();
        fadeOut.gameObject.AddComponent<PickLevelColor>();
        Fresh.Frames(1);

        // The in colour keeps full alpha while the out colour arrives with alpha 0, so the
        // fade-out starts transparent.
        Assert.Equal(new Color(1f, 0f, 0f, 1f), fadeIn.color);
        Assert.Equal(new Color(0f, 0f, 1f, 0f), fadeOut.color);

        // The loader's fade goes from the left level's out colour to the next level's in colour.
        GameController.LevelList.LoadNextLevel();
        // The fade object only exists during the transition, so every frame is polled and its
        // colours are kept only while the loader scene is active.
        Color start = default(Color), final = default(Color);
        for (int i = 0; i < 300; i++)
        {
            Fresh.Frames(1);
            var fade = Object.FindObjectOfType<FadeImageColor>();
            // The scene-name check drops readings taken before the scene named by
            // LevelLoader.InstanceLevelName is active or after the next level has taken over.
            if (fade != null && SceneManager.GetActiveScene().name == LevelLoader.InstanceLevelName)
            {
                start = fade.StartColor;
                final = fade.FinalColor;
            }
        }
        // Blue is level 1's out colour and green is level 2's in colour, so the fade runs from the
        // level being left to the one being entered.
        Assert.Equal(Color.blue, start);
        Assert.Equal(Color.green, final);
    }

    [Fact]
    public void ProgressOnlyRisesAndPreviousReloadAndAbortKeepTheLevelInStep()
    {
        string folder = Fresh.Start();
        // Writing the save before boot makes the boot resume at level 4 with three levels already
        // finished.
        File.WriteAllText(Path.Combine(folder, "GameState.omj"), "{\"levelProgress\":3,\"currentLevel\":4}");
        var list = Fresh.BootIntoTheSavedLevel();
        Assert.Equal("04 Ending", SceneManager.GetActiveScene().name);
        // With progress 3, the first unfinished level is the fourth, which is also the last entry
        // in this list.
        Assert.Equal("04 Ending", list.FirstUnfinishedLevel());
        var controller = Fresh.LevelGameController(list);
        int aborted = 0;
        controller.levelAborted.AddListener(() => aborted++);
        // Finishing level 4 raises progress from 3 to 4 and writes it at once, before any frame
        // passes.
        controller.LevelFinished();
        Assert.Equal(4, Fresh.SavedGameState(folder).levelProgress);

        // Aborting fires levelAborted once; the previous-level load then steps the saved
        // currentLevel from 4 down to 3.
        controller.LevelAborted();
        list.LoadPreviousLevel();
        Fresh.Frames(300);
        Assert.Equal(1, aborted);
        Assert.Equal("03 Lanterns", SceneManager.GetActiveScene().name);
        Assert.Equal(3, Fresh.SavedGameState(folder).currentLevel);

        // Finishing an earlier level keeps the progress; reloading directly restarts the same scene.
        Fresh.LevelGameController(list).LevelFinished();
        // Finishing level 3 while progress is already 4 does not lower progress to 3.
        Assert.Equal(4, GameState.LevelProgress);
        // After a direct reload, no GameController is found, which shows the scene really was
        // loaded anew and not kept.
        list.ReloadLevel(true);
        Fresh.Frames(100);
        Assert.Equal("03 Lanterns", SceneManager.GetActiveScene().name);
        Assert.Null(Object.FindObjectOfType<GameController>());

        // With every level finished the last entry is offered; an unknown current level falls back to the start level.
        GameState.UnlockAllLevels();
        // UnlockAllLevels raises progress beyond the four levels here, and FirstUnfinishedLevel
        // then returns the last entry instead of running past the end.
        Assert.Equal("04 Ending", list.FirstUnfinishedLevel());
        GameState.LevelStarted(9);
        // Level 9 has no name in the list, so GetLevelName gives null and CurrentLevel falls back
        // to the first level.
        Assert.Null(list.GetLevelName(9));
        Assert.Equal("01 Meadow", list.CurrentLevel());
    }

    // ---- Job 4: main menu ----

    static MainMenuController Menu(LevelList list, int buttons, out Button[] levelButtons)
    {
        // The menu object is built inactive so that every component and level button is attached
        // before any of them wakes; activating it at the end starts them all with the full set in
        // place.
        var menuObject = new GameObject("Main Menu");
        menuObject.SetActive(false);
        menuObject.AddComponent<Animator>();
        var fade = menuObject.AddComponent<FadeImageAlpha>();
        // With startOnAwake off, the fade does not run as soon as the menu wakes; its fadeFinished
        // event is wired to LoadLevel.Load, so a load only happens when a fade completes.
        fade.startOnAwake = false;
        // A 0.2 s fade keeps the select-then-load path inside the frames the tests wait.
        fade.duration = 0.2f;
        fade.image = new GameObject("Fade").AddComponent<Image>();
        var load = menuObject.AddComponent<LoadLevel>();
        load.levelList = list;
        fade.fadeFinished.AddPersistentListener(load, "Load");
        var menu = menuObject.AddComponent<MainMenuController>();
        menu.levelList = list;
        menu.mainMix = new AudioMixer();
        levelButtons = new Button[buttons];
        for (int i = 0; i < buttons; i++)
        {
            var buttonObject = new GameObject("Level " + (i + 1));
            buttonObject.transform.SetParent(menuObject.transform);
            levelButtons[i] = buttonObject.AddComponent<Button>();
            buttonObject.AddComponent<Animator>();
            // Buttons are numbered from 1, so the button at index i stands for level i + 1.
            buttonObject.AddComponent<LevelButton>().levelNumber = i + 1;
        }
        menuObject.SetActive(true);
        Fresh.Frames(1);
        return menu;
    }

    [Fact]
    public void MenuUnlocksByProgressSelectsOnFirstTapAndLoadsOnTheSecond()
    {
        string folder = Fresh.Start();
        File.WriteAllText(Path.Combine(folder, "GameState.omj"), "{\"levelProgress\":2,\"currentLevel\":2}");
        var list = Fresh.BootIntoTheSavedLevel();
        var menu = Menu(list, 4, out var buttons);

        // Saved progress 2 means two levels are finished, so the buttons for levels 1 to 3 are
        // interactable and level 4 stays locked.
        Assert.Equal(new[] { true, true, true, false }, System.Array.ConvertAll(buttons, b => b.interactable));

        // Selecting another button moves the Selected flag: selecting level 3's button clears the
        // flag on level 2's button.
        menu.SetLevelButtonSelected(buttons[1]);
        menu.SetLevelButtonSelected(buttons[2]);
        Assert.False(buttons[1].GetComponent<Animator>().GetBool("Selected"));
        Assert.True(buttons[2].GetComponent<Animator>().GetBool("Selected"));
        // 100 frames after the second tap on the same button the active scene is still level 2;
        // the checks after the next tap and 300 more frames show level 3 loaded and saved as
        // current.
        menu.SetLevelButtonSelected(buttons[2]);
        Fresh.Frames(100);
        Assert.Equal("02 River", SceneManager.GetActiveScene().name);

        menu.SetLevelButtonSelected(buttons[2]);
        Fresh.Frames(300);
        Assert.Equal("03 Lanterns", SceneManager.GetActiveScene().name);
        Assert.Equal(3, Fresh.SavedGameState(folder).currentLevel);
    }

    [Fact]
    public void MenuUnlocksAllOnTheFifthTapAndEscapeGoesBackThenQuits()
    {
        string folder = Fresh.Start();
        var list = Fresh.BootIntoTheSavedLevel();
        var menu = Menu(list, 4, out var buttons);
        Assert.False(buttons[2].interactable);

        // Four calls leave the locked buttons locked, because the unlock only acts on the fifth
        // call.
        for (int i = 0; i < 4; i++)
            menu.UnlockAllLevels();
        Assert.False(buttons[2].interactable);
        menu.UnlockAllLevels();
        Assert.True(buttons[3].interactable);
        // The fifth call unlocks everything and saves levelProgress as 15, above the four levels
        // here.
        Assert.Equal(15, Fresh.SavedGameState(folder).levelProgress);

        var animator = menu.GetComponent<Animator>();
        // From the Settings state, Escape sets the Main parameter to go back and does not quit.
        animator.Play("Settings");
        Fresh.PressKey(KeyCode.Escape);
        Assert.True(animator.GetBool("Main"));
        Assert.False(EngineHost.QuitRequested);
        // From the Main state, Escape asks the engine host to quit.
        animator.Play("Main");
        Fresh.PressKey(KeyCode.Escape);
        Assert.True(EngineHost.QuitRequested);
    }

    // ---- Job 5: save and settings store ----

    [Fact]
    public void SettingsAndProgressAreSavedAndReadBackOnTheNextStart()
    {
        string folder = Fresh.Start();
        var mix = new AudioMixer();
        // Initialize binds the mixer, so each later setting change is pushed to its volume
        // parameters.
        GameState.Initialize(mix);
        GameState.AudioEnabled = false;
        GameState.MusicEnabled = false;
        GameState.HapticFeedback = false;
        GameState.LevelStarted(3);
        // Turning audio or music off sets that group's volume to -80; turning audio back on
        // restores MasterVolume to 0.
        Assert.True(mix.GetFloat("MasterVolume", out float master) && master == -80f);
        Assert.True(mix.GetFloat("MusicMasterVolume", out float music) && music == -80f);
        GameState.AudioEnabled = true;
        Assert.True(mix.GetFloat("MasterVolume", out master) && master == 0f);
        GameState.AudioEnabled = false;

        // The next start reads the file back and mutes the master group at once.
        Fresh.SetStatic(typeof(GameState), "_gameState", null);
        // Clearing the static _gameState drops the in-memory copy, so every value read below has
        // to come from the saved file.
        var nextMix = new AudioMixer();
        GameState.Initialize(nextMix);
        Assert.False(GameState.AudioEnabled);
        Assert.False(GameState.MusicEnabled);
        Assert.False(GameState.HapticFeedback);
        Assert.Equal(3, GameState.CurrentLevel);
        Assert.True(nextMix.GetFloat("MasterVolume", out master) && master == -80f);
        Assert.True(nextMix.GetFloat("MusicMasterVolume", out music) && music == -80f);
        // musicVolume is not changed in this test and reads 8 after the reload.
        Assert.Equal(8, GameState.CurrentSettings().musicVolume);
        Assert.True(File.Exists(Path.Combine(folder, "GameState.omj")));
        // After a level controller is built and one frame passes, the haptic singleton shows the
        // saved off setting.
        Fresh.LevelGameController(null);
        Fresh.Frames(1);
        Assert.False(iOSHapticFeedback.Instance.useHaptic);
        iOSHapticFeedback.Instance.useHaptic = true;
    }

    // ---- Job 7: session hub and pause ----

    [Fact]
    public void ShapingOutlinesAndInputGatingGoThroughTheController()
    {
        Fresh.Start();
        var controller = Fresh.LevelGameController(null);
        // The outline, camera and character events share one counter with weights 1, 10 and 100,
        // so a single sum shows which of them fired.
        int started = 0, done = 0, outlines = 0;
        controller.shapingStarted.AddListener(() => started++);
        controller.shapingDone.AddListener(() => done++);
        controller.showOutlines.AddListener(() => outlines++);
        controller.hideOutlines.AddListener(() => outlines--);
        controller.cameraMoveDone.AddListener(() => outlines += 10);
        controller.characterChanged.AddListener(() => outlines += 100);
        Fresh.Frames(1);

        // A second AnnounceShaping nests rather than restarting: shapingStarted fires once, and
        // movement stays blocked even when AllowMovement is set to true.
        controller.AnnounceShaping();
        controller.AnnounceShaping();
        Assert.Equal(1, started);
        Assert.False(controller.AllowMovement);
        controller.AllowMovement = true;
        Assert.False(controller.AllowMovement);
        // Shaping is counted: the first Done leaves IsShaping true and fires nothing, and the
        // second one matches the second start, fires shapingDone and frees movement.
        controller.AnnounceShapingDone();
        Assert.Equal(0, done);
        Assert.True(controller.IsShaping);
        controller.AnnounceShapingDone();
        Assert.Equal(1, done);
        Assert.True(controller.AllowMovement);

        controller.AnnounceShowOutlines();
        Assert.Equal(1, outlines);
        controller.AnnounceHideOutlines();
        Assert.Equal(0, outlines);
        // Show and hide have cancelled out to 0, so the camera's 10 plus the character's 100 gives
        // 110 when each fires once.
        controller.AnnouceCameraChanged();
        controller.AnnounceCharacterChanged();
        Assert.Equal(110, outlines);

        // LockInput overrides both movement and terraforming; with it off, the puzzle input
        // switches gate terraforming on their own.
        controller.LockInput = true;
        Assert.False(controller.AllowMovement);
        Assert.False(controller.AllowTerraforming);
        controller.LockInput = false;
        controller.DisablePuzzleInput();
        Assert.False(controller.AllowTerraforming);
        controller.EnablePuzzleInput();
        Assert.True(controller.AllowMovement && controller.AllowTerraforming);
    }

    [Fact]
    public void InteractAndDragFollowTheLayerSeenFirst()
    {
        Fresh.Start();
        // An 800x600 screen puts the screen centre at (400, 300), straight over the Interactive
        // box at the origin.
        Screen.SetSize(800, 600);
        var controller = Fresh.LevelGameController(null);
        var cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        GameObject Box(string layer, float x, float z)
        {
            var box = new GameObject(layer);
            box.AddComponent<BoxCollider>();
            box.layer = LayerMask.NameToLayer(layer);
            box.transform.position = new Vector3(x, 0f, z);
            return box;
        }
        Box("Interactive", 0f, 0f);
        Box("Draggable", 3f, 0f);
        // The hill and the blocker sit 2 units nearer the camera, in front of the draggable and
        // interactive boxes, and stay disabled until needed, so enabling one puts its layer first
        // along the ray.
        var hill = Box("Hill", 3f, -2f);
        hill.SetActive(false);
        var blocker = Box("Interaction Block", 0f, -2f);
        blocker.SetActive(false);
        Fresh.Frames(1);
        Vector2 centre = new Vector2(400f, 300f);
        Vector2 right = (Vector2)Camera.main.WorldToScreenPoint(new Vector3(3f, 0f, 0f));

        // A query passes only when the first collider hit is on the right layer: the centre hits
        // Interactive, so it can be interacted with but not dragged, and the right-hand point is
        // the reverse.
        Assert.True(controller.CanInteract(centre));
        Assert.False(controller.CanDrag(centre));
        Assert.True(controller.CanDrag(right));
        Assert.False(controller.CanInteract(right));
        // Once the blocker is active it is hit first, so the centre is no longer interactive; the
        // hill stops the drag in the same way.
        blocker.SetActive(true);
        Assert.False(controller.CanInteract(centre));
        hill.SetActive(true);
        Assert.False(controller.CanDrag(right));
    }

    [Fact]
    public void PausingStopsTimeLocksInputAndRestoresItOnResume()
    {
        Fresh.Start();
        var controller = Fresh.LevelGameController(null);
        var listener = new GameObject("Pause Listener").AddComponent<OnPause>();
        int paused = 0, resumed = 0;
        listener.onPause.AddListener(() => paused++);
        listener.onResume.AddListener(() => resumed++);
        var panel = new GameObject("Pause Panel");
        // Each panel pauses when enabled; two of them check that the game stays paused until the
        // last one goes away.
        panel.SetActive(false);
        panel.AddComponent<PauseOnEnable>();
        var second = new GameObject("Exit Panel");
        second.SetActive(false);
        second.AddComponent<PauseOnEnable>();
        Fresh.Frames(1);

        // Input is locked before pausing so the test can check that resuming restores the lock as
        // it was instead of clearing it.
        controller.LockInput = true;
        panel.SetActive(true);
        second.SetActive(true);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(controller.GamePaused && controller.LockInput);
        panel.SetActive(false);
        // With one panel still open, the game stays paused.
        Assert.True(controller.GamePaused);
        // Destroying the second panel ends the pause, and one frame later time runs again; onPause
        // and onResume each fired once for the whole pair.
        Object.Destroy(second);
        Fresh.Frames(1);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(controller.LockInput);
        Assert.Equal(1, paused);
        Assert.Equal(1, resumed);

        // Repeated with input unlocked: resuming restores the unlocked state, and resume has now
        // fired twice.
        controller.LockInput = false;
        panel.SetActive(true);
        panel.SetActive(false);
        Assert.False(controller.LockInput);
        Assert.Equal(2, resumed);
    }

    [Fact]
    public void EscapeOpensAndClosesThePauseMenuOnePanelAtATime()
    {
        Fresh.Start();
        var ui = new GameObject("UI");
        var canvas = ui.AddComponent<Canvas>();
        var menuObject = new GameObject("Pause Menu");
        menuObject.transform.SetParent(ui.transform);
        var animator = menuObject.AddComponent<Animator>();
        var pause = menuObject.AddComponent<PauseMenu>();
        var other = new GameObject("Pause Button");
        other.transform.SetParent(new GameObject("UI 2").AddComponent<Canvas>().transform);
        var buttonController = other.AddComponent<UICanvasController>();
        Fresh.Frames(1);
        // After the first frame both UI canvases are disabled; the pause button's canvas turns on
        // only through EnableUICanvas.
        Assert.False(canvas.enabled);
        Assert.False(other.transform.parent.GetComponent<Canvas>().enabled);
        buttonController.EnableUICanvas();
        Assert.True(other.transform.parent.GetComponent<Canvas>().enabled);

        // Escape only sets the pause panel parameter; the canvas is enabled once OnPausePanelShown
        // runs, which the test calls itself.
        Fresh.PressKey(KeyCode.Escape);
        Assert.True(animator.GetBool("pause panel"));
        pause.OnPausePanelShown();
        Assert.True(canvas.enabled);
        animator.SetBool("exit panel", true);
        // With the exit panel open, Escape closes only that panel and leaves the pause panel up;
        // the next Escape closes the pause panel.
        Fresh.PressKey(KeyCode.Escape);
        Assert.False(animator.GetBool("exit panel"));
        Assert.True(animator.GetBool("pause panel"));
        Fresh.PressKey(KeyCode.Escape);
        Assert.False(animator.GetBool("pause panel"));
        // The canvas is disabled only once OnPausePanelHidden runs.
        pause.OnPausePanelHidden();
        Assert.False(canvas.enabled);
    }

    [Fact]
    public void PauseMovementHoldsTheMoverWhileInTheStateUnlessExcluded()
    {
        Fresh.Start();
        var character = new GameObject("Character");
        // The character is kept inactive, and the state callbacks are called directly with its
        // animator.
        character.SetActive(false);
        var animator = character.AddComponent<Animator>();
        var mover = character.AddComponent<MoveOnSpline>();
        var state = ScriptableObject.CreateInstance<PauseMovement>();
        state.excludeTags = new[] { "Player" };

        // Entering the state pauses the mover on the same object; exiting frees it again.
        state.OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.True(mover.pause);
        state.OnStateExit(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.False(mover.pause);

        var other = new GameObject("Companion");
        other.SetActive(false);
        // The Player tag is listed in excludeTags, so entering the state leaves this mover
        // running.
        other.tag = "Player";
        var otherAnimator = other.AddComponent<Animator>();
        var otherMover = other.AddComponent<MoveOnSpline>();
        state.OnStateEnter(otherAnimator, otherAnimator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.False(otherMover.pause);
    }
}
