// The start: a console host that does the engine's part for the game and no more. It sets the
// build-settings scene list, creates the first scene's boot object, fills the "00 Level Loader"
// scene with its objects when the stand-in loads it, steps frames and prints the log.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public static readonly string[] BuildScenes =
    {
        LevelLoader.InstanceLevelName, "Variant Loader", "01 Meadow", "02 River", "03 Lanterns", "04 Ending",
    };

    /// <summary>Sets the scene list and creates the first scene's boot object, as the engine does on start.</summary>
    public static LoadVariants Boot()
    {
        EngineHost.SetBuildScenes(BuildScenes);
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
        return new GameObject("Variants").AddComponent<LoadVariants>();
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == LevelLoader.InstanceLevelName)
            CreateLevelLoaderScene();
    }

    /// <summary>The objects of the scene "00 Level Loader", with the values its assets hold.</summary>
    public static LevelLoader CreateLevelLoaderScene()
    {
        var levelList = ScriptableObject.CreateInstance<LevelList>();
        JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(new LevelListData { list = BuildScenes }), levelList);
        levelList.levelColors = new LevelList.LevelColors[BuildScenes.Length];
        for (int i = 0; i < levelList.levelColors.Length; i++)
            levelList.levelColors[i] = new LevelList.LevelColors();

        var loading = new GameObject("Loading");
        var background = new GameObject("Background");
        background.transform.SetParent(loading.transform);
        background.AddComponent<Image>();
        background.AddComponent<FadeImageColor>();

        var loaderObject = new GameObject("Level Loader");
        loaderObject.SetActive(false);
        var loader = loaderObject.AddComponent<LevelLoader>();
        SetField(loader, "levelList", levelList);
        loader.initializerAndroid = ScriptableObject.CreateInstance<Platform.Android.InitializerAndroid>();
        loaderObject.SetActive(true);
        return loader;
    }

    [Serializable]
    class LevelListData
    {
        public string[] list;
    }

    static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.Boot();
        int framesAfterLevel = -1;
        for (int frame = 0; frame < 2000 && !EngineHost.QuitRequested; frame++)
        {
            EngineHost.Step();
            if (framesAfterLevel < 0 && SceneManager.GetActiveScene().buildIndex >= 2)
            {
                framesAfterLevel = 0;
                Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name);
            }
            else if (framesAfterLevel >= 0 && ++framesAfterLevel == 120)
            {
                // The player comes back from the store page that the licence check opened.
                EngineHost.SetFocus(false);
                EngineHost.SetFocus(true);
                EngineHost.Step();
                break;
            }
        }
        Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name + ", quit requested: " + EngineHost.QuitRequested);
        return framesAfterLevel >= 0 ? 0 : 1;
    }
}
