/*
 * Exercises the Platform services against the test engine host. The default services write real
 * files under the save folder and play video from streaming assets, while the Platform.Dummy
 * services take the same calls and keep nothing. Most components are placed on objects built
 * inactive through Fresh.Inactive and activated after their fields are set, so each component's
 * start-up already sees its settings. Results are read from active flags, positions, the host's
 * log and its quit and URL records. Frames advance the host clock, and screen sizes are set before
 * the objects that depend on them are activated.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityDebugger;
using Xunit;

/// <summary>
/// Platform services (job 24) and debug tools (job 25), started as the engine, the player or a level
/// starts them.
/// </summary>
public class PlatformTests
{
    // The first level after boot, with the level's game controller holding a new level list.
    static void BootIntoTheFirstLevel()
    {
        Fresh.BootIntoTheSavedLevel();
        Fresh.LevelGameController(Fresh.LevelListOfTheBuildScenes());
    }

    [Fact]
    public void FilesAreWrittenToTheSaveFolderReadBackAndDeleted()
    {
        string folder = Fresh.Start();
        // SavePath is joined with a forward slash, and the full path resolves inside the test
        // folder.
        string path = Platform.FileSystem.SavePath + "/notes.txt";
        Assert.Equal(Path.Combine(folder, "notes.txt"), Path.GetFullPath(path));

        Platform.File.WriteFile(path, "first");
        // A second write replaces the file instead of appending to it.
        Platform.File.WriteFile(path, "second");
        Assert.True(Platform.File.Exists(path));
        Assert.Equal("second", Platform.File.ReadFile(path));
        Platform.File.DeleteFile(path);
        Assert.False(Platform.File.Exists(path));

        // The dummy file system has no save path, and its writes leave nothing behind: Exists is
        // false, reads give null and no real file appears.
        Assert.Equal(string.Empty, Platform.Dummy.FileSystem.SavePath);
        Platform.Dummy.File.WriteFile(path, "dropped");
        Assert.False(Platform.Dummy.File.Exists(path));
        Assert.Null(Platform.Dummy.File.ReadFile(path));
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void FileErrorsAreLoggedAndReadsGiveNull()
    {
        string folder = Fresh.Start();
        // Logging everything lets the warnings reach the host log.
        Debugger.LogLevel = LogLevel.All;
        string missing = Path.Combine(folder, "missing.txt");
        string noFolder = Path.Combine(folder, "no folder", "save.txt");

        Assert.Null(Platform.File.ReadFile(missing));
        Assert.Contains(EngineHost.Log, l => l.StartsWith("[Warning] Load Game: "));
        // Writing into a folder that does not exist is logged as a save warning and creates
        // nothing.
        Platform.File.WriteFile(noFolder, "lost");
        Assert.Contains(EngineHost.Log, l => l.StartsWith("[Warning] Save Game: "));
        Assert.False(Platform.File.Exists(noFolder));
        // Deleting a missing file passes quietly, but a missing folder makes DeleteFile throw
        // DirectoryNotFoundException.
        Platform.File.DeleteFile(missing);
        Assert.Throws<DirectoryNotFoundException>(() => Platform.File.DeleteFile(noFolder));
    }

    [Fact]
    public void TheVideoIsPreparedFromStreamingAssetsPlayedStoppedAndDisposed()
    {
        Fresh.Start();
        // The wrapper is added while the object is inactive, so moviePath and loop are set before
        // it wakes.
        var video = Fresh.Inactive("Video");
        VideoPlayer player = video.AddComponent<VideoPlayer>();
        var platform = video.AddComponent<Platform.VideoPlayerPlatform>();
        platform.moviePath = "ending.mp4";
        platform.loop = true;
        video.SetActive(true);
        int prepared = 0;
        platform.prepareCompleted += source => prepared++;

        // Prepare builds the URL from streamingAssetsPath and the movie name, and passes loop on
        // as isLooping.
        platform.Prepare();
        Assert.Equal(Application.streamingAssetsPath + "/ending.mp4", player.url);
        Assert.True(platform.isLooping);
        // Preparation finishes later: two frames on, prepareCompleted has fired once.
        Fresh.Frames(2);
        Assert.Equal(1, prepared);
        Assert.True(platform.isPrepared);
        platform.Play();
        Fresh.Frames(30);
        Assert.True(platform.isPlaying);
        // 30 frames at about 60 frames per second put the playback time near 0.5 s.
        Assert.InRange(platform.time, 0.4, 0.6);
        Assert.Same(platform, Platform.VideoPlayerPlatform.Instance);
        platform.Stop();
        // Dispose clears the static Instance, which pointed at this wrapper while it lived.
        platform.Dispose();
        Assert.False(player.isPlaying);
        Assert.Null(Platform.VideoPlayerPlatform.Instance);

        // The dummy player is already prepared inside its own callback and never plays.
        var dummy = new Platform.Dummy.VideoPlayerInstance();
        bool preparedWhenCalled = false;
        dummy.prepareCompleted += source => preparedWhenCalled = source.isPrepared;
        dummy.Prepare();
        Assert.True(preparedWhenCalled);
        dummy.Play();
        Assert.False(dummy.isPlaying);
    }

    [Fact]
    public void ObjectsAreKeptOrRemovedByPlatformAndAspect()
    {
        Fresh.Start();
        bool KeptOn(PlatformSpecific.Platforms platform, Specific.Action action)
        {
            var specific = Fresh.Inactive(platform.ToString()).AddComponent<PlatformSpecific>();
            specific.platform = platform;
            specific.action = action;
            specific.gameObject.SetActive(true);
            return specific.gameObject.activeSelf;
        }
        // The host counts as Android: Activate keeps an object only on a matching platform and
        // Deactivate drops it only on a match, so iOS with Activate is dropped and Switch with
        // Deactivate is kept.
        Assert.True(KeptOn(PlatformSpecific.Platforms.Android, Specific.Action.Activate));
        Assert.True(KeptOn(PlatformSpecific.Platforms.iOSAndroid, Specific.Action.Activate));
        Assert.False(KeptOn(PlatformSpecific.Platforms.Android, Specific.Action.Deactivate));
        Assert.False(KeptOn(PlatformSpecific.Platforms.iOS, Specific.Action.Activate));
        Assert.True(KeptOn(PlatformSpecific.Platforms.Switch, Specific.Action.Deactivate));

        bool KeptAt(ResolutionSpecific.ResolutionConditions condition, float value)
        {
            var specific = Fresh.Inactive(condition.ToString()).AddComponent<ResolutionSpecific>();
            specific.condition = condition;
            specific.value = value;
            specific.gameObject.SetActive(true);
            return specific.gameObject.activeSelf;
        }
        // 2436 by 1125 gives an aspect ratio of about 2.17, above 2; 2000 by 1000 is exactly 2.
        Screen.SetSize(2436, 1125);
        Assert.True(KeptAt(ResolutionSpecific.ResolutionConditions.AspectRatioBiggerThan, 2));
        Assert.False(KeptAt(ResolutionSpecific.ResolutionConditions.AspectRatioLessThan, 2));
        Screen.SetSize(2000, 1000);
        Assert.True(KeptAt(ResolutionSpecific.ResolutionConditions.AspectRatioExact, 2));

        // Back on the wide screen, the notch offset moves (1, 1, 0) to (6, 1, 0), the panel
        // anchored on the right shifts by -320, the left one by 320, and the wide object moves to
        // -30 on x.
        Screen.SetSize(2436, 1125);
        var notch = Fresh.Inactive("Menu Button");
        notch.transform.localPosition = new Vector3(1, 1, 0);
        notch.AddComponent<RepositionOniPhoneX>().repositionVector = new Vector3(5, 0, 0);
        notch.SetActive(true);
        var right = new GameObject("Right Panel").AddComponent<RectTransform>();
        right.anchorMin = new Vector2(1, 0);
        right.gameObject.AddComponent<PushUIToiPhoneXSafeArea>();
        var left = new GameObject("Left Panel").AddComponent<RectTransform>();
        left.gameObject.AddComponent<PushUIToiPhoneXSafeArea>();
        var wide = Fresh.Inactive("Wide");
        wide.AddComponent<AdjustPositionToAspectRatio>();
        wide.SetActive(true);
        Fresh.Frames(1);
        Assert.Equal(new Vector3(6, 1, 0), notch.transform.localPosition);
        Assert.Equal(-320f, right.localPosition.x);
        Assert.Equal(320f, left.localPosition.x);
        Assert.Equal(new Vector3(-30, 0, 0), wide.transform.position);
        // Enabling the object again does not shift it a second time; it stays at -30.
        wide.SetActive(false);
        wide.SetActive(true);
        Assert.Equal(new Vector3(-30, 0, 0), wide.transform.position);

        // At 1920 by 1080, an object in screen mode lands at pixel (940, 540), 20 pixels left of
        // the centre.
        Screen.SetSize(1920, 1080);
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        var usual = Fresh.Inactive("Usual");
        usual.transform.position = new Vector3(0, 0, 5);
        usual.AddComponent<AdjustPositionToAspectRatio>().positionMode = AdjustPositionToAspectRatio.PositionMode.Screen;
        usual.SetActive(true);
        Vector3 onScreen = Camera.main.WorldToScreenPoint(usual.transform.position);
        Assert.Equal(940f, onScreen.x, 2);
        Assert.Equal(540f, onScreen.y, 2);
        // On the 4:3 screen of 1600 by 1200, neither the notch offset nor the aspect shift
        // applies, so the object stays at the origin.
        var narrow = Fresh.Inactive("Narrow");
        narrow.AddComponent<RepositionOniPhoneX>().repositionVector = new Vector3(5, 0, 0);
        narrow.AddComponent<AdjustPositionToAspectRatio>();
        Screen.SetSize(1600, 1200);
        narrow.SetActive(true);
        Assert.Equal(Vector3.zero, narrow.transform.position);
    }

    [Fact]
    public void RumbleAndKeysGiveThePlatformsAnswer()
    {
        Fresh.Start();
        // Clearing the record makes the check count only the calls below.
        iOSHapticFeedback.Instance.Triggered.Clear();
        // The default rumble controller and the Rumble component trigger no iOS feedback.
        Platform.RumbleController.StartRumble(Platform.RumblePattern.Strong);
        Platform.RumbleController.StartRumble(Platform.RumblePattern.Soft, 2);
        Platform.RumbleController.StopRumble(2);
        new GameObject("Horn").AddComponent<Rumble>().StartRumble();
        Assert.Empty(iOSHapticFeedback.Instance.Triggered);

        // Three iOS calls record just two feedback types, in call order.
        Platform.IOS.RumbleController.StartRumble(Platform.RumblePattern.Thunder, 1);
        Platform.IOS.RumbleController.StartRumble(Platform.RumblePattern.TruckHorn);
        Platform.IOS.RumbleController.StartRumble(Platform.RumblePattern.Waterfall);
        Assert.Equal(new[] { iOSHapticFeedback.iOSFeedbackType.Notification_Error, iOSHapticFeedback.iOSFeedbackType.Impact_Soft },
            iOSHapticFeedback.Instance.Triggered);

        // EscapePressed is true only in the frame the key went down; the iOS input never reports
        // it.
        Input.SetKey(KeyCode.Escape, true);
        Assert.True(Platform.PlatformInput.EscapePressed);
        Assert.False(Platform.IOS.PlatformInput.EscapePressed);
        Fresh.Frames(1);
        // One frame later the key is held, not newly pressed, so EscapePressed turns false.
        Assert.False(Platform.PlatformInput.EscapePressed);
        Input.SetKey(KeyCode.Return, true);
        Assert.True(Platform.PlatformInput.EnterPressed);
    }

    [Fact]
    public void DebugKeysChangeTheTimeScaleSwitchMusicAndLoadLevels()
    {
        Fresh.Start();
        BootIntoTheFirstLevel();
        var debug = new GameObject("Debug").AddComponent<DebugActions>();
        Fresh.Frames(2);

        // Holding LeftControl slows time to 0.1 and holding LeftShift speeds it to 3; releasing
        // either one returns it to 1.
        Input.SetKey(KeyCode.LeftControl, true);
        Fresh.Frames(1);
        Assert.Equal(0.1f, Time.timeScale);
        Input.SetKey(KeyCode.LeftControl, false);
        Fresh.Frames(1);
        Assert.Equal(1f, Time.timeScale);
        Input.SetKey(KeyCode.LeftShift, true);
        Fresh.Frames(1);
        Assert.Equal(3f, Time.timeScale);
        Input.SetKey(KeyCode.LeftShift, false);
        Fresh.Frames(1);
        Assert.Equal(1f, Time.timeScale);

        bool music = GameState.MusicEnabled;
        Fresh.PressKey(KeyCode.M);
        Assert.Equal(!music, GameState.MusicEnabled);

        // Two slow taps, then a double tap in the top right corner opens the scene selection.
        debug.sceneSelectionPrefab = EngineHost.CreatePrefab("Scene Selection");
        var corner = new Vector2(Screen.width, Screen.height);
        // Thirty frames separate the taps at the origin, too slow for a double tap, while one
        // frame separates the two corner taps.
        foreach (var tap in new[] { Vector2.zero, Vector2.zero, corner, corner })
        {
            debug.gameObject.SendMessage("OnTap", tap, SendMessageOptions.RequireReceiver);
            Fresh.Frames(tap == corner ? 1 : 30);
        }
        // sceneSelection is private, so reflection reads it to show that the menu was opened.
        Assert.NotNull(Fresh.Field(debug, "sceneSelection").GetValue(debug));

        // Alpha4 alone loads nothing; pressed while L is held, it loads the fourth scene.
        Fresh.PressKey(KeyCode.Alpha4);
        Fresh.Frames(100);
        Assert.Equal("01 Meadow", SceneManager.GetActiveScene().name);
        Input.SetKey(KeyCode.L, true);
        Fresh.PressKey(KeyCode.Alpha4);
        Input.SetKey(KeyCode.L, false);
        Fresh.Frames(300);
        Assert.Equal("04 Ending", SceneManager.GetActiveScene().name);

        // An open feedback form keeps the keys for its text fields.
        var form = Fresh.Inactive("Feedback");
        new GameObject("InputField").transform.SetParent(form.transform);
        new GameObject("Cancel").transform.SetParent(form.transform);
        form.AddComponent<FeedbackForm>();
        // With the form active, holding Shift no longer changes the time scale.
        form.SetActive(true);
        Input.SetKey(KeyCode.LeftShift, true);
        Fresh.Frames(1);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LevelSelectionLabelsButtonsLoadsALevelAndJumpsToACheckpoint()
    {
        Fresh.Start();
        BootIntoTheFirstLevel();
        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<MainCamera>();
        var jump = new GameObject("Checkpoints");
        // Two camera targets under one parent give two checkpoints to jump to.
        for (int i = 0; i < 2; i++)
            new GameObject("Target " + i).AddComponent<CameraTarget>().transform.SetParent(jump.transform);
        var jumper = jump.AddComponent<CameraTargetJump>();
        int jumps = 0;
        jumper.onJump.AddListener(() => jumps++);
        Fresh.Frames(1);
        GameObject Menu(int levelButtons, int checkpointButtons)
        {
            var menu = Fresh.Inactive("Level Selection");
            // Each menu gets a Levels group and a Checkpoints group; each button has an Image, a
            // Button and a child Text that LevelSelection fills in.
            foreach (var (group, count) in new[] { ("Levels", levelButtons), ("Checkpoints", checkpointButtons) })
            {
                var parent = new GameObject(group);
                parent.transform.SetParent(menu.transform);
                for (int i = 0; i < count; i++)
                {
                    var button = new GameObject("Button " + i);
                    button.transform.SetParent(parent.transform);
                    button.AddComponent<Image>();
                    button.AddComponent<Button>();
                    new GameObject("Text").AddComponent<Text>().transform.SetParent(button.transform);
                }
            }
            menu.AddComponent<LevelSelection>().levelList = GameController.LevelList;
            menu.SetActive(true);
            Fresh.Frames(1);
            return menu;
        }
        Text Label(Transform button) => button.Find("Text").GetComponent<Text>();

        // Five level buttons for four build scenes and three checkpoint buttons for two targets,
        // so the spare buttons are hidden.
        GameObject selection = Menu(5, 3);
        Transform levels = selection.transform.Find("Levels");
        Transform checkpoints = selection.transform.Find("Checkpoints");
        Assert.Equal("01 Meadow", Label(levels.GetChild(0)).text);
        // The first level, the one now loaded, is coloured green; the others stay white.
        Assert.Equal(Color.green, levels.GetChild(0).GetComponent<Image>().color);
        Assert.Equal("04 Ending", Label(levels.GetChild(3)).text);
        Assert.Equal(Color.white, levels.GetChild(3).GetComponent<Image>().color);
        Assert.False(levels.GetChild(4).gameObject.activeSelf);
        // Checkpoint labels count from 1, so the second button reads 2.
        Assert.Equal("2", Label(checkpoints.GetChild(1)).text);
        Assert.False(checkpoints.GetChild(2).gameObject.activeSelf);

        // Clicking a checkpoint jumps the camera once and destroys the selection menu, so the
        // reference compares equal to null a frame later.
        checkpoints.GetChild(1).GetComponent<Button>().onClick.Invoke();
        Fresh.Frames(1);
        Assert.Equal(1, jumps);
        Assert.True(selection == null);

        // Clicking the second level button loads the second scene.
        Menu(2, 0).transform.Find("Levels").GetChild(1).GetComponent<Button>().onClick.Invoke();
        Fresh.Frames(300);
        Assert.Equal("02 River", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DebugBehavioursShowTextsLogAndCleanUp()
    {
        Fresh.Start();
        var fps = Fresh.Inactive("FPS");
        // The text is a pattern: {0} is replaced by the frame rate with two decimals.
        fps.AddComponent<Text>().text = "{0} fps";
        fps.AddComponent<FPSDisplay>();
        fps.SetActive(true);
        var version = Fresh.Inactive("Version");
        version.AddComponent<Text>();
        version.AddComponent<BuildVersion>();
        version.SetActive(true);
        var sprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
        sprite.sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.gameObject.AddComponent<SpriteLogger>();
        var body = new GameObject("Raft").AddComponent<Rigidbody>();
        body.useGravity = false;
        var velocity = body.gameObject.AddComponent<Velocity>();
        var speed = Fresh.Inactive("Speed").AddComponent<DebugPropertyFloat>();
        // The debug property reads the Velocity component's value named Speed.
        speed.property.Initialize(velocity, "Speed");
        speed.gameObject.SetActive(true);
        // The sphere exists at once and has gone by the end of the frames that follow.
        DebugObject.Sphere(new Vector3(1, 2, 3), 2f, 0.5f);
        Assert.True(DebugObject.ObjectsExist());
        Fresh.Frames(20);
        body.velocity = new Vector3(4, 0, 0);
        Fresh.Frames(10);
        // Speed reads 4 ten frames after the velocity is set to 4 along x.
        Assert.Equal(4f, speed.value);
        Fresh.Frames(120);

        Assert.Equal("v1.0 (built: " + new DateTime(2000, 1, 1).ToUniversalTime() + " UTC)", version.GetComponent<Text>().text);
        Assert.Matches(@"^\d+\.\d\d fps$", fps.GetComponent<Text>().text);
        Assert.InRange(float.Parse(fps.GetComponent<Text>().text.Split(' ')[0], System.Globalization.CultureInfo.CurrentCulture), 55f, 62f);
        Assert.Equal(3, EngineHost.Log.FindAll(l => l.Contains("Sprite has this texture")).Count);
        Assert.False(DebugObject.ObjectsExist());
        // DeleteAll removes the sphere at once instead of waiting for it to expire.
        DebugObject.Sphere(Vector3.zero, 1f);
        DebugObject.DeleteAll();
        Fresh.Frames(1);
        Assert.False(DebugObject.ObjectsExist());

        var stats = Fresh.Inactive("Stats").AddComponent<FPSDisplay>();
        // The component is switched off before activation, and activating the object leaves it
        // enabled.
        stats.enabled = false;
        stats.gameObject.AddComponent<DisableInEditor>().componentToDisable = stats;
        stats.gameObject.SetActive(true);
        Assert.True(stats.enabled);

        // CreateFromJSON keys sprites by filename, so a second frame with the same filename throws
        // ArgumentException.
        var sheet = TSCUtilities.CreateFromJSON("{\"frames\":[{\"filename\":\"a.png\",\"frame\":{\"x\":1,\"y\":2,\"w\":3,\"h\":4}}],\"meta\":{\"size\":{\"w\":64,\"h\":32}}}");
        Assert.Equal("x:1 y:2 w:3 h:4", sheet.sprites["a.png"].frame.ToString());
        Assert.Throws<ArgumentException>(() => TSCUtilities.CreateFromJSON("{\"frames\":[{\"filename\":\"a\"},{\"filename\":\"a\"}]}"));
    }

    [Fact]
    public void TheCoroutineHostIsMadeOnDemandAndOutlivesSceneLoads()
    {
        Fresh.Start();
        EngineHost.SetBuildScenes("First", "Second");
        // The first Instance access creates the host and logs it; later accesses return the same
        // object.
        CoroutineDummy host = SingletonBehaviorLazy<CoroutineDummy>.Instance;
        Assert.Same(host, SingletonBehaviorLazy<CoroutineDummy>.Instance);
        Assert.Contains("[Log] Created persistent CoroutineDummy object", EngineHost.Log);
        // After a scene load the host still exists and is still the instance, so it lasts across
        // scene loads.
        SceneManager.LoadScene("Second");
        Fresh.Frames(2);
        Assert.Equal("Second", SceneManager.GetActiveScene().name);
        Assert.False(host == null);
        Assert.Same(host, SingletonBehaviorLazy<CoroutineDummy>.Instance);
    }
}
