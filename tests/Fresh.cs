using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on a fresh engine, as a new run of the program would: no objects, a new save
/// folder, and the game's static state as it is when the program starts. Also holds the small
/// helpers the test classes share: input, objects, reflection on serialized fields and the boot.
/// </summary>
public static class Fresh
{
    public static string Start()
    {
        EngineHost.Reset();
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        EngineHost.PersistentDataPath = folder;
        GooglePlayGames.PlayGamesPlatform.SavedGamesFolder = folder + "-saved-games";
        SetStatic(typeof(GameState), "_gameState", null);
        SetStatic(typeof(LevelLoader), "currentVariantSceneName", null);
        SetStatic(typeof(GameStateSyncManager), "syncService", null);
        SetStatic(typeof(GooglePlayGameStateSyncService), "authenticated", false);
        SetStatic(typeof(GooglePlayGameStateSyncService), "initialized", false);
        return folder;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
            EngineHost.Step();
    }

    public static void SetStatic(Type type, string name, object value)
    {
        type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }

    /// <summary>A serialized field as the level holds it: the object's own or one of its base classes'.</summary>
    public static FieldInfo Field(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (field != null)
                return field;
        }
        throw new MissingFieldException(name);
    }

    public static void SetField(object target, string name, object value)
    {
        Field(target, name).SetValue(target, value);
    }

    // ---- Input, a frame for each change ----

    /// <summary>The key pressed for a frame, then released for a frame.</summary>
    public static void PressKey(KeyCode key)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    /// <summary>The left mouse button pressed for a frame, then released for a frame.</summary>
    public static void Tap()
    {
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        Frames(1);
    }

    /// <summary>A left click on the button as the engine's event system hands it over.</summary>
    public static void Click(GameObject button)
    {
        ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }, ExecuteEvents.pointerClickHandler);
    }

    // ---- Objects ----

    public static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    public static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        return Child(parent.transform, name);
    }

    /// <summary>The main camera at the position, as the scenes hold it.</summary>
    public static Camera MainCamera(Vector3 position)
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = position;
        var camera = go.AddComponent<Camera>();
        go.AddComponent<MainCamera>();
        return camera;
    }

    /// <summary>A linear spline with a node at each of the two points.</summary>
    public static Spline StraightSpline(string name, Vector3 from, Vector3 to)
    {
        var spline = new GameObject(name).AddComponent<Spline>();
        spline.interpolationMode = Spline.InterpolationMode.Linear;
        foreach (var position in new[] { from, to })
        {
            var node = new GameObject("Node").AddComponent<SplineNode>();
            node.transform.SetParent(spline.transform);
            node.transform.position = position;
            node.spline = spline;
            spline.splineNodesArray.Add(node);
        }
        spline.UpdateSpline();
        return spline;
    }

    // ---- Boot, levels and the save file ----

    /// <summary>Boots to the saved level and returns the level list asset (the loader's; a level's GameController holds the same).</summary>
    public static LevelList BootIntoTheSavedLevel()
    {
        Scenes.Boot();
        Frames(300);
        var loader = UnityEngine.Object.FindObjectOfType<LevelLoader>();
        return (LevelList)Field(loader, "levelList").GetValue(loader);
    }

    /// <summary>The level's GameController object holding the level list, as a level scene holds it.</summary>
    public static GameController LevelGameController(LevelList list)
    {
        var controller = Inactive("Game Controller").AddComponent<GameController>();
        SetField(controller, "levelList", list);
        controller.gameObject.SetActive(true);
        return controller;
    }

    /// <summary>A new level list asset naming the build scenes, without level colours.</summary>
    public static LevelList LevelListOfTheBuildScenes()
    {
        var list = ScriptableObject.CreateInstance<LevelList>();
        JsonUtility.FromJsonOverwrite("{\"list\":[\"" + string.Join("\",\"", Scenes.BuildScenes) + "\"]}", list);
        return list;
    }

    public static GameState SavedGameState(string folder)
    {
        return JsonUtility.FromJson<GameState>(File.ReadAllText(Path.Combine(folder, "GameState.omj")));
    }
}
