using System;

/// <summary>
/// A remote store for the synced part of the game state. GameStateSyncManager talks to it.
/// </summary>
public interface IGameStateSyncService
{
    void Initialize(Action onComplete, Action<string> onError);

    void LoadRemoteData(Action<GameState.SyncedData> onLoaded, Action<string> onError);

    void UploadData(GameState.SyncedData syncedData, Action onComplete, Action<string> onError);

    void SignOut();
}
