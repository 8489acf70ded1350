using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SyncTests : IDisposable
{
    static readonly FieldInfo service = typeof(GameStateSyncManager).GetField("syncService", BindingFlags.Static | BindingFlags.NonPublic);

    // The manager's service is static: each test starts and ends without one, as a new run of the program does.
    public SyncTests()
    {
        service.SetValue(null, null);
    }

    public void Dispose()
    {
        service.SetValue(null, null);
    }

    static GameState.SyncedData Data(int progress, int current, long ticks = 0)
    {
        return new GameState.SyncedData { levelProgress = progress, currentLevel = current, ticks = ticks };
    }

    [Fact]
    public void BootWithRefusedSignInTurnsAutoSyncOffAndStillLoadsTheLevel()
    {
        string folder = Fresh.Start();

        Fresh.BootIntoTheSavedLevel();

        Assert.Equal("02 Meadow", SceneManager.GetActiveScene().name);
        Assert.False(GameStateSyncManager.IsInitialized());
        Assert.False(Fresh.SavedGameState(folder).autoSync);
        Assert.Contains(EngineHost.Log, line => line.Contains("GameState initialization failed authentication failed"));
    }

    [Fact]
    public void FocusSyncSwitchesToTheMergedCurrentLevel()
    {
        Fresh.Start();
        // The level is started directly: after a full boot the refused licence quits the game when focus returns.
        EngineHost.SetBuildScenes(Scenes.BuildScenes);
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == LevelLoader.InstanceLevelName)
                Scenes.CreateLevelLoaderScene();
        };
        var list = Fresh.LevelListOfTheBuildScenes();
        LevelLoader.LoadLevel("02 Meadow");
        Fresh.Frames(10);
        Fresh.LevelGameController(list);
        service.SetValue(null, new DummyGameStateSyncService());
        Fresh.Frames(1);

        EngineHost.SetFocus(true);
        Fresh.Frames(100);
        Assert.Equal("02 Meadow", SceneManager.GetActiveScene().name);

        // The state another device left (applied by an earlier sync) names a further level.
        GameState.ApplySyncedData(Data(4, 4));
        EngineHost.SetFocus(true);
        Fresh.Frames(20);
        Assert.Equal("02 Meadow", SceneManager.GetActiveScene().name);
        Fresh.Frames(300);
        Assert.Equal("04 Lanterns", SceneManager.GetActiveScene().name);
        Assert.Equal(4, GameState.CurrentLevel);
    }

    [Fact]
    public void SyncKeepsTheHigherProgressAndUploadsWhenLocalWins()
    {
        Fresh.Start();
        GameState.ApplySyncedData(Data(3, 3));
        service.SetValue(null, new GooglePlayGameStateSyncService());
        GameState.SyncedData result = default;
        string error = null;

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
    public void SignInButtonShowsTheStateAndRefusedSignInTurnsAutoSyncOff()
    {
        string folder = Fresh.Start();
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
        Assert.True(signIn.activeSelf);
        Assert.False(signOut.activeSelf);

        // A second start with AutoSync off does not try to sign in; the button's sign-in tries again and is refused.
        EngineHost.Log.Clear();
        controller.StartCoroutine(GameStateSyncManager.InitializeAndLoad());
        Fresh.Frames(1);
        Assert.Contains(EngineHost.Log, line => line.Contains("GameState post sync"));
        Assert.Contains(EngineHost.Log, line => line.Contains("AutoSync is disabled"));
        button.SignIn();
        Assert.False(GameStateSyncManager.IsInitialized());
        Assert.False(Fresh.SavedGameState(folder).autoSync);
        Assert.True(signIn.activeSelf);

        service.SetValue(null, new DummyGameStateSyncService());
        button.SignIn();
        Assert.True(signOut.activeSelf);
        Assert.False(signIn.activeSelf);
        button.SignOut();
        Assert.False(GameStateSyncManager.IsInitialized());
        Assert.True(signIn.activeSelf);
        Assert.Contains(EngineHost.Log, line => line.Contains("signing out of dummy sync service"));

        // Signing out of the Google service turns AutoSync off and saves it.
        GameState.AutoSync = true;
        service.SetValue(null, new GooglePlayGameStateSyncService());
        button.SignOut();
        Assert.False(Fresh.SavedGameState(folder).autoSync);
    }
}
