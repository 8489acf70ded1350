/*
 * Boots the game with Scenes.Boot on a fresh engine and checks which level scene becomes active,
 * with and without a save file in the folder Fresh.Start returns.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootLoadsTheSavedCurrentLevelAndSavesIt()
    {
        string folder = Fresh.Start();
        // A save naming level 3 as current; booting opens 03 Lanterns and writes the file back
        // with currentLevel still 3.
        File.WriteAllText(Path.Combine(folder, "GameState.omj"), "{\"levelProgress\":3,\"currentLevel\":3}");

        Scenes.Boot();
        Fresh.Frames(300);

        Assert.Equal("03 Lanterns", SceneManager.GetActiveScene().name);
        Assert.Contains(EngineHost.Log, line => line.Contains("Finished loading scene '03 Lanterns'"));
        var saved = JsonUtility.FromJson<GameState>(File.ReadAllText(Path.Combine(folder, "GameState.omj")));
        Assert.Equal(3, saved.currentLevel);
        Assert.False(EngineHost.QuitRequested);
    }

    [Fact]
    public void BootWithoutSaveStartsAtTheStartLevel()
    {
        Fresh.Start();

        Scenes.Boot();
        Fresh.Frames(300);

        Assert.Equal("01 Meadow", SceneManager.GetActiveScene().name);
        Assert.Equal(1, GameState.CurrentLevel);
    }
}
