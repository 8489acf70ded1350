/*
 * Keeps one static sync service and reconciles the player's local level progress with a remotely
 * stored copy. Initialize creates a GooglePlayGameStateSyncService and clears it again on failure,
 * so IsInitialized reports whether setup succeeded. SyncData loads the remote record, merges it
 * with the local one through MergeSyncData, uploads the merged record when local wins, and hands
 * the merged record to the caller. DelayedSyncData and RunDelayedSyncData run that same sync after
 * a delay. InitializeAndLoad chains initialization and one sync, applies the result to GameState,
 * and polls for up to ten seconds of real time.
 */
using System.Collections;
using System;
using UnityEngine;

#region Dummy Service

/// <summary>
/// Every call reports success at once; LoadRemoteData returns the current local state stamped with
/// the time of the load, so the merge compares local data with a copy of itself.
/// </summary>
public class DummyGameStateSyncService : IGameStateSyncService
{
    #region IGameStateSyncService implementation

    public void Initialize(Action onComplete, Action<string> onError)
    {
        onComplete();
    }

    public void LoadRemoteData(Action<GameState.SyncedData> onLoaded, Action<string> onError)
    {
        var gameState = GameState.GetCurrentGameState();
        var remoteGameState = new GameState.SyncedData()
        {
            levelProgress = gameState.levelProgress,
            currentLevel = gameState.currentLevel,
            ticks = DateTime.UtcNow.Ticks,
        };

        onLoaded(remoteGameState);
    }

    public void UploadData(GameState.SyncedData syncedData, Action onComplete, Action<string> onError)
    {
        onComplete();
    }

    public void SignOut()
    {
        Debug.Log("signing out of dummy sync service");
    }

    #endregion
}

#endregion

public class GameStateSyncManager
{

    /// <summary>
    /// Null until Initialize succeeds, and again after an initialization failure or SignOut; all
    /// static members read this one field.
    /// </summary>
    private static IGameStateSyncService syncService;

    public static void Initialize(Action onComplete, Action<string> onError)
    {
        syncService = new GooglePlayGameStateSyncService();

        syncService.Initialize(() =>
        {
            onComplete();
        }, (error) =>
        {
            Debug.Log(string.Format("Initialize Sync Error {0}", error));
            // Clearing the field makes IsInitialized return false and sends a later Reinitialize
            // down the path that builds a fresh service.
            syncService = null;
            onError(error);
        });
    }

    public static bool IsInitialized()
    {
        return syncService != null;
    }

    /// <summary>
    /// Reuses the existing service when there is one, otherwise builds a new one; after success it
    /// compares local and remote data before onComplete, and on failure it only logs the error
    /// string rather than passing it on.
    /// </summary>
    public static void Reinitialize(Action onComplete, Action onError)
    {
        Debug.LogFormat("Reinitializing. syncService is {0}", syncService);
        if (syncService == null)
        {
            Initialize(() =>
            {
                GameController.Instance.CompareLocalToRemoteData();
                onComplete();
            },
            (error) =>
            {
                Debug.Log(string.Format("Reinitialize Sync Error {0}", error));
                onError();
            });
        }
        else
        {
            syncService.Initialize(() =>
            {
                GameController.Instance.CompareLocalToRemoteData();
                onComplete();
            },
            (error) =>
            {
                Debug.Log(string.Format("Reinitialize Sync Error {0}", error));
                onError();
            });
        }
    }

    /// <summary>
    /// Coroutine whose locals are set by the callbacks; the loop ends once the sync has applied its
    /// data, an error is flagged, or ten real seconds pass, and after a timeout GameState is left
    /// unchanged.
    /// </summary>
    public static IEnumerator InitializeAndLoad()
    {
        var initialized = false;
        var loaded = false;
        var hadError = false;

        Initialize(() =>
        {
            initialized = true;

            var gameState = GameState.GetCurrentGameState();
            var localData = new GameState.SyncedData()
            {
                levelProgress = gameState.levelProgress,
                currentLevel = gameState.currentLevel,
                ticks = DateTime.UtcNow.Ticks,
            };

            SyncData(localData, (syncedData) =>
            {
                GameState.ApplySyncedData(syncedData);
                loaded = true;
            },
            (error) =>
            {
                Debug.Log(string.Format("GameState sync failed {0}", error));
                hadError = true;
            });
        }, (error) =>
        {
            Debug.Log(string.Format("GameState initialization failed {0}", error));
            hadError = true;
        });

        // realtimeSinceStartup ignores Time.timeScale, so a paused game does not stretch the
        // timeout.
        var cancelTimeout = Time.realtimeSinceStartup + 10;
        while ((!initialized || !loaded) && !hadError && Time.realtimeSinceStartup < cancelTimeout)
        {
            yield return null;
        }

        Debug.Log("GameState post sync:");

        var tempState = GameState.GetCurrentGameState();
        Debug.Log($"lP: {tempState.levelProgress} cL: {tempState.currentLevel}");
    }

    public static void DelayedSyncData(
        GameState.SyncedData localData, 
        Action<GameState.SyncedData> onComplete, 
        Action<string> onError, 
        MonoBehaviour behaviour, float delay)
    {
        // This stamp is overwritten when SyncData runs after the delay, so the stamp taken when
        // the sync actually starts is what the merge compares.
        localData.ticks = DateTime.UtcNow.Ticks;
        // The coroutine belongs to behaviour, so destroying it or deactivating its GameObject
        // before the delay ends stops the sync, and no callback runs.
        behaviour.StartCoroutine(RunDelayedSyncData(localData,
            onComplete,
            onError,
            delay));
    }

    public static IEnumerator RunDelayedSyncData(GameState.SyncedData localData, Action<GameState.SyncedData> onComplete, Action<string> onError, float delay)
    {
        // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the delay does not elapse.
        yield return new WaitForSeconds(delay);
        SyncData(localData,
            onComplete,
            onError);
    }

    public static void SyncData(GameState.SyncedData localData, Action<GameState.SyncedData> onComplete, Action<string> onError)
    {
        // Stamping at call time makes local data count as the newest edit on a progress tie,
        // unless the remote stamp is later.
        localData.ticks = DateTime.UtcNow.Ticks;

        // With no service this method returns without calling onComplete or onError.
        if (syncService != null)
        {
            syncService.LoadRemoteData((remoteData) =>
            {
                var mergedData = MergeSyncData(localData, remoteData, out var remoteNeedsUpdate);
                if (remoteNeedsUpdate)
                {
                    // The upload is not awaited: onComplete below runs right after it starts, and
                    // a later upload failure also reaches onError.
                    syncService.UploadData(mergedData, () =>
                    {
                    }, (error) =>
                    {
                        Debug.Log("Remote Upload failed " + error);
                        onError(error);
                    });
                }

                onComplete(mergedData);

            }, (error) =>
            {
                Debug.Log("loading gameState from remote failed " + error);
                onError(error);
            });
        }
    }

    /// <summary>
    /// Higher levelProgress wins; on a tie the later nonzero ticks win. Example: local 5/ticks 200,
    /// remote 5/ticks 100 gives local, with an upload; remote 7 against local 5 gives remote, with
    /// no upload.
    /// </summary>
    static GameState.SyncedData MergeSyncData(GameState.SyncedData local, GameState.SyncedData remote, out bool remoteNeedsUpdate)
    {
        // A new record is returned, so neither input is modified.
        var result = new GameState.SyncedData();
        var remoteWins = false;
        if (remote.levelProgress > local.levelProgress)
            remoteWins = true;
        else if (remote.levelProgress == local.levelProgress && remote.ticks > 0 && local.ticks > 0)
            remoteWins = remote.ticks > local.ticks;

        // Any tie where a ticks value is zero or both are equal counts as a local win, so the
        // remote is rewritten.
        remoteNeedsUpdate = !remoteWins;

        if (remoteWins)
        {
            result.levelProgress = remote.levelProgress;
            result.currentLevel = remote.currentLevel;
            result.ticks = remote.ticks;
        }
        else
        {
            result.levelProgress = local.levelProgress;
            result.currentLevel = local.currentLevel;
            result.ticks = local.ticks;
        }

        return result;
    }

    /// <summary>
    /// Call only while IsInitialized is true, because syncService is used without a null check;
    /// afterwards SyncData does nothing until Initialize succeeds.
    /// </summary>
    public static void SignOut(Action onComplete)
    {
        syncService.SignOut();
        syncService = null;
        onComplete();
    }
}
