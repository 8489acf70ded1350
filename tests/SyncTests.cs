/*
 * Tests for saving and syncing game progress between the local GameState file and a Play Games
 * saved game that the tests write as a file. They cover boot with a newer cloud save, refused
 * sign-in, a sync on regaining focus, the merge rule, upload and load errors, and the sign-in
 * button. A private static sync service and a private merge method are reached through reflection.
 * Each test first calls Fresh.Start, which returns the folder where GameState.omj is read.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SyncTests
{
    /// <summary>
    /// The private static field that holds the sync service, so a test can set its own service
    /// without a sign-in.
    /// </summary>
    static readonly FieldInfo service = typeof(GameStateSyncManager).GetField("syncService", BindingFlags.Static | BindingFlags.NonPublic);

    /// <summary>
    /// Builds sync data. ticks is the time stamp the merge compares when progress is equal, and 0
    /// counts as missing.
    /// </summary>
    static GameState.SyncedData Data(int progress, int current, long ticks = 0)
    {
        return new GameState.SyncedData { levelProgress = progress, currentLevel = current, ticks = ticks };
    }

    /// <summary>The saved game every device of the player reads and writes.</summary>
    static string CloudSave()
    {
        // Creating the folder first means the path can be written even before any upload has run.
        Directory.CreateDirectory(PlayGamesPlatform.SavedGamesFolder);
        return Path.Combine(PlayGamesPlatform.SavedGamesFolder, "omj-save");
    }

    [Fact]
    public void BootMergesAFurtherDevicesSaveUploadsItAndLoadsItsLevel()
    {
        string folder = Fresh.Start();
        // The local save is at level 3 and the cloud at level 4, stamped 100. The boot is expected
        // to merge to 4, load "04 Ending" and keep autoSync on.
        File.WriteAllText(Path.Combine(folder, "GameState.omj"), "{\"levelProgress\":3,\"currentLevel\":3}");
        File.WriteAllText(CloudSave(), JsonUtility.ToJson(Data(4, 4, 100)));

        Fresh.BootIntoTheSavedLevel();

        Assert.Equal("04 Ending", SceneManager.GetActiveScene().name);
        Assert.True(GameStateSyncManager.IsInitialized());
        var saved = Fresh.SavedGameState(folder);
        Assert.Equal((4, 4, true), (saved.levelProgress, saved.currentLevel, saved.autoSync));
        // The level start syncs again: the local copy is now the later one and goes up.
        var uploaded = JsonUtility.FromJson<GameState.SyncedData>(File.ReadAllText(CloudSave()));
        Assert.Equal((4, 4), (uploaded.levelProgress, uploaded.currentLevel));
        // A stamp above 100 shows that this upload is a new write and not the cloud file read
        // back.
        Assert.True(uploaded.ticks > 100);
    }

    [Fact]
    public void BootWithRefusedSignInTurnsAutoSyncOffAndStillLoadsTheLevel()
    {
        string folder = Fresh.Start();
        // With sign-in refused, the boot still loads the saved level, the default "01 Meadow",
        // turns autoSync off, logs the error and never writes the cloud file.
        PlayGamesPlatform.RefuseSignIn = true;

        Fresh.BootIntoTheSavedLevel();

        Assert.Equal("01 Meadow", SceneManager.GetActiveScene().name);
        Assert.False(GameStateSyncManager.IsInitialized());
        Assert.False(Fresh.SavedGameState(folder).autoSync);
        Assert.Contains(EngineHost.Log, line => line.Contains("GameState initialization failed authentication failed"));
        Assert.False(File.Exists(CloudSave()));
    }

    [Fact]
    public void FocusSyncSwitchesToTheMergedCurrentLevel()
    {
        Fresh.Start();
        // The level is started directly: after a full boot the refused licence quits the game when focus returns.
        EngineHost.SetBuildScenes(Scenes.BuildScenes);
        // Each time the loader's scene is loaded, the loader objects are built into it.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == LevelLoader.InstanceLevelName)
                Scenes.CreateLevelLoaderScene();
        };
        var list = Fresh.LevelListOfTheBuildScenes();
        LevelLoader.LoadLevel("01 Meadow");
        Fresh.Frames(10);
        Fresh.LevelGameController(list);
        GameStateSyncManager.Initialize(() => { }, error => { });
        Fresh.Frames(1);

        // Regaining focus with nothing newer in the cloud leaves the level as it is.
        EngineHost.SetFocus(true);
        Fresh.Frames(100);
        Assert.Equal("01 Meadow", SceneManager.GetActiveScene().name);

        // Another device uploads a further level meanwhile.
        File.WriteAllText(CloudSave(), JsonUtility.ToJson(Data(4, 4, 100)));
        EngineHost.SetFocus(true);
        // After the second focus the switch has not happened within 20 frames, but it has within
        // 300 more, and GameState's current level is then the merged 4.
        Fresh.Frames(20);
        Assert.Equal("01 Meadow", SceneManager.GetActiveScene().name);
        Fresh.Frames(300);
        Assert.Equal("04 Ending", SceneManager.GetActiveScene().name);
        Assert.Equal(4, GameState.CurrentLevel);
    }

    [Fact]
    public void SyncKeepsTheHigherProgressAndUploadsWhenLocalWins()
    {
        Fresh.Start();
        // The local state is set to progress 3, level 3, and a Play Games service is put in place
        // so SyncData can run without Initialize.
        GameState.ApplySyncedData(Data(3, 3));
        service.SetValue(null, new GooglePlayGameStateSyncService());
        GameState.SyncedData result = default;
        string error = null;

        // The asserts require that syncing (5, 4) returns (5, 4) and logs an upload, while syncing
        // (1, 1) returns (3, 3) with no upload and no error.
        GameStateSyncManager.SyncData(Data(5, 4), data => result = data, e => error = e);
        Assert.Equal(5, result.levelProgress);
        Assert.Equal(4, result.currentLevel);
        Assert.Contains(EngineHost.Log, line => line.StartsWith("[Log] GPGSSS.UploadData"));

        EngineHost.Log.Clear();
        GameStateSyncManager.SyncData(Data(1, 1), data => result = data, e => error = e);
        Assert.Equal(3, result.levelProgress);
        Assert.Equal(3, result.currentLevel);
        Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("[Log] GPGSSS.UploadData"));
        Assert.Null(error);

        // On equal progress the later stamp wins; equal or missing stamps keep the local copy and upload it.
        var merge = typeof(GameStateSyncManager).GetMethod("MergeSyncData", BindingFlags.Static | BindingFlags.NonPublic);
        // MergeSyncData is called as (local, remote, out upload). Through reflection the out value
        // is written back into args[2]. With progress 5 on both sides: stamps 100 against 200 take
        // the remote level 4 and skip the upload, and 200 against 100 keep the local level 3 and
        // upload.
        object[] args = { Data(5, 3, 100), Data(5, 4, 200), null };
        Assert.Equal(4, ((GameState.SyncedData)merge.Invoke(null, args)).currentLevel);
        Assert.False((bool)args[2]);
        args = new object[] { Data(5, 3, 200), Data(5, 4, 100), null };
        Assert.Equal(3, ((GameState.SyncedData)merge.Invoke(null, args)).currentLevel);
        Assert.True((bool)args[2]);
        args = new object[] { Data(5, 3, 200), Data(5, 4, 200), null };
        Assert.Equal(3, ((GameState.SyncedData)merge.Invoke(null, args)).currentLevel);
        args = new object[] { Data(5, 3, 0), Data(5, 4, 200), null };
        Assert.Equal(3, ((GameState.SyncedData)merge.Invoke(null, args)).currentLevel);
        Assert.True((bool)args[2]);
    }

    [Fact]
    public void AnUploadCompletesOnceAndAFailedOpenReachesOnError()
    {
        Fresh.Start();
        var sync = new GooglePlayGameStateSyncService();
        // Initializes this service directly, apart from GameStateSyncManager. The first upload
        // succeeds and calls only its completion.
        sync.Initialize(() => { }, e => { });
        int completed = 0;
        var errors = new List<string>();
        sync.UploadData(Data(2, 2), () => completed++, errors.Add);
        Assert.Equal((1, 0), (completed, errors.Count));

        // A file stands where the saved games' folder should be: the open fails, as with no network.
        PlayGamesPlatform.SavedGamesFolder = CloudSave();
        sync.UploadData(Data(3, 3), () => completed++, errors.Add);
        sync.LoadRemoteData(data => completed++, errors.Add);
        // Both failed calls end in onError and never in completion, so completed stays at 1 from
        // the first upload.
        Assert.Equal(1, completed);
        Assert.Equal(2, errors.Count);
    }

    [Fact]
    public void SignInButtonSignsOutAndInAndShowsTheState()
    {
        string folder = Fresh.Start();
        // The boot signs in, so when the button is activated it shows the sign-out object and
        // hides the sign-in one.
        var list = Fresh.BootIntoTheSavedLevel();
        var controller = Fresh.LevelGameController(list);
        var signIn = new GameObject("Sign In");
        var signOut = new GameObject("Sign Out");
        var buttonObject = new GameObject("Google Sign In");
        buttonObject.SetActive(false);
        var button = buttonObject.AddComponent<GoogleSignInButton>();
        button.signInObject = signIn;
        button.signOutObject = signOut;
        buttonObject.SetActive(true);
        Assert.True(signOut.activeSelf);
        Assert.False(signIn.activeSelf);

        // Signing out ends authentication, saves autoSync off and swaps which object is shown.
        button.SignOut();
        Assert.False(PlayGamesPlatform.Instance.IsAuthenticated());
        Assert.False(Fresh.SavedGameState(folder).autoSync);
        Assert.True(signIn.activeSelf);
        Assert.False(signOut.activeSelf);

        // A second start with AutoSync off does not try to sign in; the button's sign-in does.
        EngineHost.Log.Clear();
        controller.StartCoroutine(GameStateSyncManager.InitializeAndLoad());
        Fresh.Frames(1);
        Assert.Contains(EngineHost.Log, line => line.Contains("AutoSync is disabled"));
        button.SignIn();
        Assert.True(GameStateSyncManager.IsInitialized());
        Assert.True(Fresh.SavedGameState(folder).autoSync);
        Assert.True(signOut.activeSelf);
        Assert.False(signIn.activeSelf);
    }
}
