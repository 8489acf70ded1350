/*
 * Runs the loader scene that sits between levels and performs the actual scene loads. The first
 * LevelLoader becomes a persistent static instance. Any later copy, created when the loader scene
 * is loaded again, restarts Begin on that instance and destroys itself. Begin sets the fade
 * colors, runs Android initialization with a retry screen, syncs game state, and resolves the
 * target scene from the static pending name or the current level. It then loads the target through
 * the static LoadLevel, whose routine runs on a CoroutineDummy and reports progress to the fade
 * image. The load lasts at least minimumLoadDuration whenever an instance exists.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;

public class LevelLoader : MonoBehaviour
{
    //intended to include one bundle per display type, 1080p, 720p, SD
    public static readonly string[] allVariants = new string[] { "4k", "hd", "md", "sd" };
    /// <summary>
    /// Only the first entry is used, through LevelBundleName, giving "levels.md".
    /// </summary>
    public static readonly string[] activeVariants = new string[] { "md" };
    public const string bundleNameBase = "levels";
    public const string baseVariant = "4k";

    public UnityEngine.Audio.AudioMixer mainMix;

    public Platform.Android.InitializerAndroid initializerAndroid;

    public GameObject retryUI;
    /// <summary>
    /// Set by Begin while the retry screen is up and cleared by StartRetry.
    /// </summary>
    bool waitingForRetry = false;

    private static LevelLoader instance = null;

    public const string InstanceLevelName = "00 Level Loader";

    /// <summary>
    /// Scene to load once the loader scene is running; written by LoadLevelLoader and read by
    /// Begin.
    /// </summary>
    private static string currentVariantSceneName = null;

    public static string LevelBundleName
    {
        get { return LevelLoader.bundleNameBase + "." + LevelLoader.activeVariants[0]; }
    }
    [SerializeField(), FormerlySerializedAs("sceneNames")]
    LevelList levelList;
    public string[] SceneNameList { get { return this.levelList.List; } }

    public GameObject levelSelection;

    private FadeImageColor fadeImage_;

    private UnityEngine.UI.Text percentText_;

    /// <summary>
    /// Minimum real-time seconds a load is shown, also used to pace the progress fade.
    /// </summary>
    public float minimumLoadDuration = 1;

    // Use this for initialization
    private void Start()
    {
        // Runs for every copy, before the singleton check.
        GameState.Initialize(mainMix);
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);

            this.DoBegin();
        }

        // A later copy hands control to the persistent instance so the pending scene still gets
        // loaded, then removes itself.
        if (instance != this)
        {
            instance.DoBegin();

            // destroy the parent object since calling DestroyObject on this component directly
            // leaves the base GameObject intact, producing multiple instances of the DontDestroyOnLoad objects
            Object.DestroyObject(this.gameObject);

            return;
        }
    }

    private void DoBegin()
    {
        this.StartCoroutine(this.Begin());
    }

    private IEnumerator Begin()
    {
        if (this.fadeImage != null && LevelLoader.currentVariantSceneName != null)
        {
            int level = LevelLoader.GetLevelNumber(LevelLoader.currentVariantSceneName);
            // Fades from the previous level's out-color to this level's in-color. For level 3 that
            // is levelColors[2].colorOut to levelColors[3].colorIn. For level 0, Max keeps both
            // lookups at index 0.
            this.fadeImage.StartColor = this.levelList.levelColors[Mathf.Max(level - 1, 0)].colorOut;
            this.fadeImage.FinalColor = this.levelList.levelColors[Mathf.Min(level, this.levelList.levelColors.Length - 1)].colorIn;
        }

        bool cancelAutoLoad = false;

        if (this.initializerAndroid != null && !this.initializerAndroid.initialized)
        {
            yield return this.StartCoroutine(this.initializerAndroid.Initialize());

            // showMessage 1 shows a no-connection message with a retry button; 2 shows a server
            // message without one. The loop repeats until initialization reports 0.
            while (this.initializerAndroid.showMessage > 0)
            {
                UnityEngine.Debug.LogFormat("showing retry option for Google LVL");
                //either the user needs to be given the option to sign in via a web browser
                //or a soft message needs to be displayed for the player to retry initialization over and over
                {
                    if (this.retryUI == null)
                    {
                        UnityEngine.Debug.Log("LevelLoader has no retryUI set so we can't show a retry option for Google Pplay LVL. quitting now");
                        // Without a retry screen the player cannot continue, so the app quits.
                        UnityEngine.Application.Quit();
                        yield break;
                    }
                    else
                    {
                        this.waitingForRetry = true;
                        this.retryUI.SetActive(true);
                        if (this.initializerAndroid.showMessage == 1)
                        {
                            this.UpdateRetryUI("Game requires internet connection.", true);
                        }
                        else if (this.initializerAndroid.showMessage == 2)
                        {
                            this.UpdateRetryUI("Can't connect to Google Play servers.\nPlease try again later.", false);
                        }
                        //wait for the player to hit retry or exit!
                        do
                        {
                            // Polls once per frame until StartRetry is called.
                            yield return null;
                        } while (this.waitingForRetry);
                        this.retryUI.SetActive(false);
                    }
                }
                //retry: try the initializer AGAIN!
                yield return this.StartCoroutine(this.initializerAndroid.Initialize());
            }
        }

        // Game state is synced only after platform initialization has finished.
        yield return this.StartCoroutine(GameStateSyncManager.InitializeAndLoad());

        if (LevelLoader.currentVariantSceneName == null)
        {
            if (cancelAutoLoad)
            {
                GameObject.Instantiate(this.levelSelection);
                yield break;
            }
            else
            {
                LevelLoader.currentVariantSceneName = this.levelList.CurrentLevel();
            }
        }

        // If the resolved scene is the one already first among loaded scenes, the start level is
        // loaded instead.
        if (UnityEngine.SceneManagement.SceneManager.GetSceneAt(0).name == LevelLoader.currentVariantSceneName)
        {
            LevelLoader.currentVariantSceneName = this.levelList.startLevelName;
        }

        Debug.Log("loading this scene: " + LevelLoader.currentVariantSceneName);

        yield return this.InitializeLevelAsync();
    }

    private void UpdateRetryUI(string message, bool retryAvailable)
    {
        // Expects children named "Message" and "Background Bar/Retry Button"; the text is set
        // before Localize runs on it.
        var uiMessage = this.retryUI.transform.Find("Message");
        if (uiMessage != null)
        {
            var textMessage = uiMessage.GetComponent<UnityEngine.UI.Text>();
            if (textMessage != null) textMessage.text = message;
            var locMessage = uiMessage.GetComponent<LocalizeText>();
            if (locMessage != null) locMessage.Localize();
        }
        else
        {
            Debug.LogWarning("retry connection UI expects a gameobjet called 'Message' to overwrite it");
        }

        var retryButton = this.retryUI.transform.Find("Background Bar/Retry Button");
        if (retryButton != null) retryButton.gameObject.SetActive(retryAvailable);
    }

    protected Coroutine InitializeLevelAsync()
    {
        return LoadLevel(LevelLoader.currentVariantSceneName);
    }


    /// <summary>
    /// Loads the loader scene synchronously and returns null. The stored name is picked up by the
    /// next Start, which runs Begin.
    /// </summary>
    public static Coroutine LoadLevelLoader(string levelName)
    {
        LevelLoader.currentVariantSceneName = levelName;
        UnityEngine.SceneManagement.SceneManager.LoadScene(LevelLoader.InstanceLevelName);
        return null;
    }

    static IEnumerator LoadLevelLoaderRoutine()
    {
        // always async load the level into the LevelLoader's scene
        var loading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(LevelLoader.InstanceLevelName, UnityEngine.SceneManagement.LoadSceneMode.Single);

        do
        {
            yield return null;
        } while (!loading.isDone);
        yield return null;
    }


    public static Coroutine LoadLevel(string levelName)
    {
        // A result of 0 means the name did not parse, and such scenes are not recorded as started.
        int levelNumber = GetLevelNumber(levelName);
        if (levelNumber > 0)
        {
            GameState.LevelStarted(levelNumber);
        }

        string bundleNameWithVariant = LevelLoader.LevelBundleName;

        // always async load the level into the LevelLoader's scene
        return SingletonBehaviorLazy<CoroutineDummy>.Instance.StartCoroutine(LoadLevelRoutine(levelName, bundleNameWithVariant));
    }

    static IEnumerator LoadLevelRoutine(string levelName, string bundleName)
    {
        // append is always false here, so the new scene replaces the loaded scenes apart from
        // persistent objects.
        bool append = false;
        float startTime = Time.realtimeSinceStartup;
        float elapsedTime = 0.0f;

        var loading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName, append ? UnityEngine.SceneManagement.LoadSceneMode.Additive : UnityEngine.SceneManagement.LoadSceneMode.Single);
        // Continues until the scene is loaded and, when an instance exists, until
        // minimumLoadDuration has passed.
        while (!loading.isDone || (instance != null && elapsedTime < instance.minimumLoadDuration))
        {
            // set the progress even if its not a LevelLoader so we don't break feedback
            yield return null;
            if (instance != null)
                instance.SetProgress(Mathf.Min(loading.progress, elapsedTime / instance.minimumLoadDuration));
            elapsedTime = Time.realtimeSinceStartup - startTime;
        }

        // update for the 100% progress at the end in case the LevelLoader scene is still there
        if (instance != null)
            instance.SetProgress(1.0f);

        // wait another frame to make sure that the progress is up to date after all the calls above
        yield return null;

        Debug.LogFormat("Finished loading scene '{0}' in {1}s", levelName, elapsedTime);
    }

    void SetProgress(float percent)
    {
        // fadeImage is null when the scene has no "Loading/Background" object.
        if (this.fadeImage != null)
        {
            this.fadeImage.Fade(percent);
        }
    }

    public FadeImageColor fadeImage
    {
        get
        {
            // Cached once found; while nothing is found, Find runs again on every access.
            if (this.fadeImage_ == null)
            {
                var fadeObject = GameObject.Find("Loading/Background");
                if (fadeObject != null)
                {
                    this.fadeImage_ = fadeObject.GetComponent<FadeImageColor>();
                }
            }
            return this.fadeImage_;
        }
    }

    public static string LevelName
    {
        get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
    }

    public static int LevelNumber
    {
        get
        {
            string level = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            return LevelLoader.GetLevelNumber(level);
        }
    }

    public static int GetLevelNumber(string levelName)
    {
        int levelNumber;
        // Reads the first two characters: "05 Forest" gives 5, while "Menu" logs a warning and
        // gives 0. Names shorter than two characters throw from Substring.
        if (int.TryParse(levelName.Substring(0, 2), out levelNumber))
        {
            return levelNumber;
        }
        Debug.LogWarning("Could not parse level number from level name of level: " + levelName);
        return 0;
    }

    UnityEngine.UI.Text percentText
    {
        get
        {
            if (this.percentText_ == null)
            {
                this.percentText_ = GameObject.Find("Loading").GetComponentInChildren<UnityEngine.UI.Text>();
            }
            return this.percentText_;
        }
    }

    void OnGUI()
    {
        // On Android the LVL initializer takes care of some debug messages
        if (initializerAndroid != null) initializerAndroid.DebugGUI();
    }

    public void Quit()
    {
        // Saves state before quitting.
        GameState.SaveGameState();
        Application.Quit();
    }

    public void StartRetry()
    {
        // Releases Begin's wait loop, which then runs Initialize again.
        this.waitingForRetry = false;
    }


    void OnApplicationFocus(bool hasFocus)
    {
        // On Android the LVL initializer takes care of quitting when app loses focus
        if (hasFocus && initializerAndroid != null && initializerAndroid.quitOnFocusChanged)
            Quit();
    }

}
