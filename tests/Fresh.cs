using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on a fresh engine, as a new run of the program would: no objects, a new save
/// folder, and the game's static state as it is when the program starts.
/// </summary>
public static class Fresh
{
    public static string Start()
    {
        EngineHost.Reset();
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        EngineHost.PersistentDataPath = folder;
        SetStatic(typeof(GameState), "_gameState", null);
        SetStatic(typeof(LevelLoader), "currentVariantSceneName", null);
        return folder;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
            EngineHost.Step();
    }

    static void SetStatic(Type type, string name, object value)
    {
        type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }
}
