/*
 * Holds the ordered scene names and the per-level fade colors, and translates between scene names,
 * level numbers parsed from the first two characters of a name, and build indices. Progress
 * lookups compare parsed level numbers against GameState.LevelProgress and GameState.CurrentLevel.
 * The navigation methods treat the active scene's build index as a position in the name list.
 * Every load passes through LoadLevel(string), which clears GameController.LevelActive and then
 * either loads the scene at once or goes through the level loader scene.
 */
using UnityEngine;

public class LevelList : ScriptableObject
{
    private const bool ASYNC_LOADING = true;

    /// <summary>
    /// Scene names in build order; LoadLevel(int) and LoadNextLevel index this array with build
    /// indices, so positions must match build settings.
    /// </summary>
    [SerializeField] private string[] list;
    /// <summary>
    /// Indexed by parsed level number, not list position: a scene named "05 ..." reads
    /// levelColors[5].
    /// </summary>
    public LevelColors[] levelColors;

    /// <summary>
    /// Lookups start at this position, so entries below it are never returned by the number-based
    /// searches.
    /// </summary>
    public int startLevelIndex = 2;


    #region Properties
    public string[] List { get { return list; } }

    public string startLevelName
    {
        get { return this.list[this.startLevelIndex]; }
    }

    public int NumLevels
    {
        // Counts scenes in build settings, not entries in list.
        get { return UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings; }
    }

    #endregion
    
    /// <summary>
    /// Scans from startLevelIndex for the first level whose number exceeds the saved progress. With
    /// progress 3 and names "03 ...", "04 ...", this returns "04 ...". If every scanned level is at
    /// or below progress, the last scanned name is returned.
    /// </summary>
    public string FirstUnfinishedLevel()
    {
        //get first level that hasn't been completed in GameSave, excluding first (menu)
        Debug.Log("Getting first unfinished level. levelList.length: " + this.list.Length + " GS.LP: " + GameState.LevelProgress);
        string levelName = this.startLevelName;
        for(int i = this.startLevelIndex; i < this.list.Length; i++)
        {
            levelName = this.list[i];
            int levelNumber = LevelLoader.GetLevelNumber(levelName);
            if (levelNumber > GameState.LevelProgress)
            {
                Debug.Log("Found it! levelName: " + levelName);
                return levelName;
            }
        }
        Debug.Log("Didin't find it returning defualt name: " + levelName);
        return levelName;
    }

    public int FirstUnfinishedLevelNumber()
    {
        string levelName = this.FirstUnfinishedLevel();
        return LevelLoader.GetLevelNumber(levelName);
    }

    /// <summary>
    /// Linear search by parsed number; returns null when no entry matches. Names that fail to parse
    /// count as 0.
    /// </summary>
    public string GetLevelName(int fromLevelNumber)
    {
        for (int i = this.startLevelIndex; i < this.list.Length; ++i)
        {
            string levelName = this.list[i];
            int levelNumber = LevelLoader.GetLevelNumber(levelName);
            if (levelNumber == fromLevelNumber)
            {
                return levelName;
            }
        }
        return null;
    }

    public string CurrentLevel()
    {
        // Falls back to startLevelName when GameState.CurrentLevel matches no entry.
        string levelName = this.GetLevelName(GameState.CurrentLevel);

        if (levelName == null)
            return this.startLevelName;

        return levelName;
    }

    public Coroutine LoadNextLevel()
    {
        int level = this.LoadedLevelIndex() + 1;
        if (level >= this.NumLevels)
        {
            // Wraps to the literal index 2 past the last build scene, independent of
            // startLevelIndex.
            level = 2;
        }
        return this.LoadLevel(level);
    }

    public Coroutine LoadPreviousLevel()
    {
        return this.LoadLevel(this.LoadedLevelIndex() - 1);
    }

    public Coroutine ReloadLevel(bool directly = false)
    {
        return this.LoadLevel(this.LoadedLevelIndex(), directly);
    }

    public int LoadedLevelIndex()
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
    }

    public Color GetLevelFadeOutColor()
    {
        return this.GetLevelFadeOutColor(LevelLoader.LevelName);
    }

    public Color GetLevelFadeOutColor(string levelName)
    {
        return this.levelColors[LevelLoader.GetLevelNumber(levelName)].colorOut;
    }

    public Color GetLevelFadeInColor()
    {
        return this.GetLevelFadeInColor(LevelLoader.LevelName);
    }

    public Color GetLevelFadeInColor(string levelName)
    {
        return this.levelColors[LevelLoader.GetLevelNumber(levelName)].colorIn;
    }

    /// <summary>
    /// Exact-match search over the whole list, including entries below startLevelIndex; -1 when
    /// absent.
    /// </summary>
    public int GetLevelIndex(string levelName)
    {
        for (int index = 0; index < this.list.Length; index++)
            if (levelName == this.list[index])
                return index;
        return -1;
    }

    public Coroutine LoadLevel(int index, bool directly = false)
    {
        string level = this.list[index];
        return this.LoadLevel(level, directly);
    }

    public Coroutine LoadLevel(string sceneName, bool directly = false)
    {
        // Marks the level inactive before either loading path starts.
        GameController.LevelActive = false;
        
        return this.InitializeLevel(sceneName, directly);
    }

    private Coroutine InitializeLevel(string sceneName, bool directly)
    {
        // A direct load starts the async scene load at once. Otherwise LoadLevelLoader stores the
        // name and switches to the loader scene; that path returns null, so yielding on it does
        // not wait for the target level.
        if (directly)
        {
            return LevelLoader.LoadLevel(sceneName);
        }
        return LevelLoader.LoadLevelLoader(sceneName);
    }

    [System.Serializable]
    public class LevelColors
    {
        /// <summary>
        /// Defaults used for any entry not set in the inspector: fade in to white, fade out to
        /// black.
        /// </summary>
        public Color colorIn = Color.white;
        public Color colorOut = Color.black;
    }
}
