using System;
using UnityDebugger;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Serialization;

//centralized script to store scene-wide global processes, e.g. distribute messages like "puzzle solved"
//handle the pausing of the game (among other things)
public class GameController : SingletonBehavior<GameController>
{
    public UnityEvent shapingStarted;
    [FormerlySerializedAs("shapingFinished")]
    public UnityEvent shapingDone;
    public UnityEvent showOutlines;
    public UnityEvent hideOutlines;
    public UnityEvent snapChanged;
    private int numShaping;
    [SerializeField]
    private bool allowMovement = true;
    [SerializeField]
    private bool allowTerraforming = true;
    [SerializeField]
    private bool projectedIntersections = true;
    private bool tutorialKeepOutline;

    public UnityEvent cameraTriggerEntered;
    public UnityEvent cameraMoveStarted;
    public UnityEvent cameraMoveDone;
    public UnityEvent characterChanged;

    public UnityEvent levelFinished;
    public UnityEvent levelAborted;
    public UnityEventBool pauseChanged;

    [SerializeField]
    private LevelList levelList;
    public AudioMixer mainMix;

    public bool LockInput { get; set; }

    public bool AllowMovement
    {
        get
        {
            return allowMovement && !LockInput;
        }
        set
        {
            allowMovement = value && !IsShaping;
        }
    }

    public bool AllowTerraforming
    {
        get
        {
            return allowTerraforming && !LockInput;
        }
        set
        {
            allowTerraforming = value;
        }
    }

    public bool ProjectedIntersections
    {
        get
        {
            return projectedIntersections;
        }
        set
        {
            projectedIntersections = value;
        }
    }



    public bool IsShaping
    {
        get
        {
            return numShaping != 0;
        }
    }

    public bool TutorialKeepOutline
    {
        get
        {
            return tutorialKeepOutline;
        }
        set
        {
            tutorialKeepOutline = value;
        }
    }

    #region Properties  --------------------------------------------------------------------------

    public static LevelList LevelList
    {
        get { return Instance.levelList; }
    }

    public static bool LevelActive { get; set; }
    public static bool GameShuttingDown { get; private set; }

    #endregion
    #region Public Methods  ----------------------------------------------------------------------

    public void EnablePuzzleInput()
    {
        AllowMovement = true;
        AllowTerraforming = true;
    }

    public void DisablePuzzleInput()
    {
        AllowMovement = false;
        AllowTerraforming = false;
    }

    public bool IsCharacter(Component component)
    {
        return IsCharacter(component.gameObject);
    }

    public bool IsCharacter(GameObject go)
    {
        return go.GetComponent<Character>() != null;
    }

    private bool IsLayerVisible(Vector2 screenPosition, params string[] layerNames)
    {
        RaycastHit hit;
        int allowedLayer = LayerMask.GetMask(layerNames);
        int lm = LayerMask.GetMask("Hill", "Block") | allowedLayer;
        if (ExtensionMethods.IsScreenPositionOverObject(Camera.main, screenPosition, lm, out hit))
        {
            int hitLayer = 1 << hit.collider.gameObject.layer;
            return (hitLayer & allowedLayer) != 0;
        }
        return false;
    }

    public bool CanInteract(Vector2 screenPosition)
    {
        return IsLayerVisible(screenPosition, "Interactive", "Boat") &&
            !IsLayerVisible(screenPosition, "Interaction Block");
    }

    public bool CanDrag(Vector2 screenPosition)
    {
        return IsLayerVisible(screenPosition, "Draggable", "Boat");
    }


    public Camera Cam
    {
        get
        {
            return Camera.main;
        }
    }
    #endregion

    #region Private Methods ----------------------------------------------------------------------
    private void Awake()
    {
        LevelActive = true;
        GameShuttingDown = false;
    }

    private void OnValidate()
    {
        if (Application.isPlaying)
        {
            ProjectedIntersections = projectedIntersections;
        }
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            CompareLocalToRemoteData();
        }
    }
    
    /// <summary>
    /// Gets the remote data and compares it against local one. Ignores internet connection problems and other errors.
    /// </summary>
    public void CompareLocalToRemoteData()
    {
        var gameState = GameState.GetCurrentGameState();
        GameState.SyncedData syncedData;
        syncedData.levelProgress = gameState.levelProgress;
        syncedData.currentLevel = gameState.currentLevel;
        syncedData.ticks = DateTime.UtcNow.Ticks;
        
        GameStateSyncManager.DelayedSyncData(syncedData, OnSyncSuccesful, (error) =>
        {
            Debug.Log("error");
        }, this, .5f);
    }

    private void OnSyncSuccesful(GameState.SyncedData syncedData)
    {
        Debug.Log("Save successful. Check if we have to reload level");
        
        //if current level is different, go to that because progress is further on
        if (LevelLoader.LevelNumber != syncedData.currentLevel)
        {
            Debug.Log("currentLevel has changed on other device. Loading new level: " + syncedData.currentLevel + " name: " + levelList.GetLevelName(syncedData.currentLevel));
            levelList.LoadLevel(levelList.GetLevelName(syncedData.currentLevel),false);
        }
    }

    private void OnApplicationQuit()
    {
        LevelActive = false;
        GameShuttingDown = true;
    }


    private void Start ()
    {
        #if !UNITY_EDITOR
        Debugger.LogLevel = LogLevel.Off;
        #endif
        
        if (mainMix != null)
        {
            GameState.Initialize(mainMix);
        }
        Application.targetFrameRate = 60;
        if (Cam != null)
        {
            Cam.transparencySortMode = TransparencySortMode.Orthographic;
        }
        iOSHapticFeedback.Instance.useHaptic = GameState.HapticFeedback;
    }

    public void AnnounceShaping()
    {
        bool first = !IsShaping;
        numShaping++;
        if (first)
        {
            shapingStarted.Invoke();
            AllowMovement = false;
        }
    }

    public void AnnounceShapingDone()
    {
        numShaping--;
        if (!IsShaping)
        {
            AllowMovement = true;
            shapingDone.Invoke();
        }
        else if (numShaping < 0)
        {
            Debugger.LogWarning("Shaping done called more often than shaping started! numShaping = " + numShaping, this);
        }
    }

    public void AnnounceSnapChanged()
    {
        snapChanged.Invoke();
    }

    public void AnnouceCameraChanged()
    {
        cameraMoveDone.Invoke();
    }

    public void AnnounceCharacterChanged()
    {
        characterChanged.Invoke();
    }

    public void AnnounceShowOutlines()
    {
        showOutlines.Invoke();
    }

    public void AnnounceHideOutlines()
    {
        hideOutlines.Invoke();
    }

    #endregion

    #region -- Pausing the game --
    private List<UnityEngine.Object> pausingObjects = new List<UnityEngine.Object>();

    public bool GamePaused
    {
        get
        {
            return pausingObjects.Count > 0;
        }
    }

    public void PauseGame( UnityEngine.Object source, bool pause)
    {
        bool wasPaused = GamePaused;
        bool wasPausedBySource = wasPaused && pausingObjects.Contains(source);
        if (pause == wasPausedBySource)
        {
            return;
        }
        if (pause)
        {
            pausingObjects.Add(source);
        }
        else
        {
            pausingObjects.Remove(source);
        }
        if (GamePaused != wasPaused)
        {
            Time.timeScale = pause ? 0f : 1f;
            if (pause)
            {
                inputWasLockedBeforePause = LockInput;
                LockInput = true;
            }
            else
            {
                LockInput = inputWasLockedBeforePause;
            }
            pauseChanged.Invoke(pause);
        }
    }

    private bool inputWasLockedBeforePause;

    #endregion

    /// <summary>
    /// Call this when the player completed a level to distribute the message globally and save progress to disk.
    /// </summary>
    public void LevelFinished()
    {
        levelFinished.Invoke();
        GameState.LevelCompleted();
    }

    public void LevelAborted()
    {
        levelAborted.Invoke();
    }

    private void OnDestroy()
    {
        if (GamePaused)
        {
            Time.timeScale = 1;
        }
    }
}
