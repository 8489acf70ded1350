/*
 * Lets scene objects such as buttons start level loads through a LevelList, allowing at most one
 * load per component. Each public entry point passes its load request through the guarded
 * LoadSafe(Func<Coroutine>), which stops any playing video before invoking it. Index-based loads
 * prefer the GameController's LevelList and fall back to the assigned field.
 */
using UnityEngine;
using System.Collections;
using System;

using Platform;
using UnityDebugger;

public class LoadLevel : MonoBehaviour
{
    public LevelList levelList;
    public int index;

    /// <summary>
    /// When set, the GameController is told the level finished before the next level loads.
    /// </summary>
    public bool sendCompletionEvent;

    /// <summary>
    /// Never cleared in this class, so each component starts at most one load.
    /// </summary>
    private bool _isLoading;

    public void LoadNextLevel()
    {
        if (this.sendCompletionEvent)
        {
            SingletonBehavior<GameController>.Instance.LevelFinished();
        }
        LoadSafe(GameController.LevelList.LoadNextLevel);
    }

    public void Load()
    {
        this.LoadSafe(this.index);
    }

    public void Load(int i)
    {
        this.LoadSafe(i);
    }

    void LoadSafe(int i)
    {
        // The GameController's list wins whenever a GameController exists; the field is only a
        // fallback.
        var list = SingletonBehavior<GameController>.Instance != null ? GameController.LevelList : this.levelList;
        // The lambda captures list and i, so the choice made here is used when the load runs.
        if (list != null) LoadSafe(() => list.LoadLevel(i));
        else Debugger.LogWarning(this.GetPath() + " can't load level because there's no GameController and no LevelList set");
    }

    public void LoadGivenLevel()
    {
        LoadSafe(this.index);
    }

    void LoadSafe(System.Func<Coroutine> loadAction)
    {
        if (this._isLoading)
        {
            Debug.LogError("Don't call load level twice, we're already loading!");
            return;
        }
        this._isLoading = true;

        // Video playback is stopped and disposed before the scene changes.
        if (VideoPlayerPlatform.Instance != null)
        {
            Debug.Log("Stopping video before leaving level!");
            VideoPlayerPlatform.Instance.Stop();
            VideoPlayerPlatform.Instance.Dispose();
        }

        loadAction();
    }

    IEnumerator LoadSafeRoutine(System.Func<Coroutine> loadAction)
    {
        //used to be a WaitForFixedUpdate, but this doesn't work when called from a RaycastButtonTrigger clicked event
        //because then it waits until the button is released and then loads
        //so now we wait a frame and disable all user interaction
        yield return null;

        Debug.LogFormat("Disabling {0} PooledDeactivatables, bypassing {1} PooledBypassables! Deactivating event systems @" + Time.frameCount, PoolActive<PooledDeactivatable>.Count, PoolActive<PooledBypassable>.Count);

        PooledBypassable.BypassAll();
        PooledDeactivatable.DisableAll();
        yield return null;

        Debug.Log("Waiting for next fixed update! @" + Time.frameCount);
        Time.timeScale = 1f;
        yield return new WaitForFixedUpdate();
        yield return null;

        Debug.Log("Setting timescale to 0 ! @" + Time.frameCount);
        Time.timeScale = 0f;

        yield return null;
        Debug.Log("Started Loading scene! @" + Time.frameCount);
        Coroutine loadingRoutine = loadAction();
        yield return loadingRoutine;
        Debug.Log("Finished Loading scene! @" + Time.frameCount);

        yield return null;
        Debug.Log("Setting timescale back to 1 ! @" + Time.frameCount);
        Time.timeScale = 1f;
    }
}
