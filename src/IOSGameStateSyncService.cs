/*
 * Implements IGameStateSyncService for iOS, holding an initialization flag, three key-name
 * constants and cached callback fields, but its four methods have empty bodies. No callback passed
 * in is invoked, so a caller such as InitializeAndLoad waits until its timeout.
 */
using System;
using UnityEngine;

public class IOSGameStateSyncService : IGameStateSyncService
{
    private bool isInitialized;

    const string levelProgressKey = "levelProgress";
    const string currentLevelKey = "currentLevel";

    const string ticksKey = "ticks";

    //cached callbacks from error calls
    Action<string> cachedOnError;

    //cached callbacks from complete and load calls
    Action cachedOnComplete;

    Action<GameState.SyncedData> cachedOnLoaded;

    public void Initialize(Action onComplete, Action<string> onError)
    {
    }

    public void LoadRemoteData(Action<GameState.SyncedData> onLoaded, Action<string> onError)
    {
    }

    public void UploadData(GameState.SyncedData syncedData, Action onComplete, Action<string> onError)
    {

    }

    public void SignOut()
    {
    }
}
