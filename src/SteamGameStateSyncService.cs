/*
 * Implements IGameStateSyncService for Steam with empty method bodies, so Initialize,
 * LoadRemoteData and UploadData never call their callbacks.
 */
using System;
using UnityEngine;

public class SteamGameStateSyncService : IGameStateSyncService
{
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
