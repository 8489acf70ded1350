/*
 * Checks level, session and UI-link analytics end to end. Each test first resets the run with
 * Start, then builds the scene objects the statistics read and advances the engine frame by frame
 * at 0.5 seconds a frame. It then compares exact expected strings with
 * GameAnalytics.RecordedEvents, the host log or the pages the host was asked to open. The
 * statistics keep static state: the session flag, the level count, the recorded events and the
 * logging switch. Each test therefore depends on Start, and on putting back what it changes, to
 * begin from the same point.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AnalyticsTests
{
    /// <summary>
    /// Registered as the build scene by Start, and it is the level part of every level event id, as
    /// in "design:Level:Time:Completed:01 Meadow:3.5".
    /// </summary>
    const string Level = "01 Meadow";

    /// <summary>A fresh run in the level scene, half-second frames so the timings are exact.</summary>
    static void Start()
    {
        Fresh.Start();
        EngineHost.SetBuildScenes(Level);
        EngineHost.FrameDelta = 0.5f;
        GameAnalytics.RecordedEvents.Clear();
        // These statics outlive a test, so the session flag is set back to false here and the
        // level count is reset on the next line.
        Fresh.SetStatic(typeof(StatsManager), "hasSessionStarted", false);
        LevelStats.ResetLevelCount();
    }

    /// <summary>The level's game objects that the statistics read: camera, controller, input, selector, stats and the analytics backend.</summary>
    static GameController CreateLevel<TAnalytics>() where TAnalytics : AnalyticsManager
    {
        var camera = new GameObject("Main Camera");
        // Tagged so that a lookup of the main camera by tag finds this object.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<MainCamera>();
        var controller = new GameObject("Game Controller");
        var game = controller.AddComponent<GameController>();
        controller.AddComponent<InputManager>();
        controller.AddComponent<SplineSelector>();
        controller.AddComponent<StatsManager>();
        controller.AddComponent<LevelStats>();
        // The test chooses the backend: AnalyticsManagerGA records into
        // GameAnalytics.RecordedEvents, while AnalyticsManagerUnity only writes log lines, as the
        // logging test shows.
        new GameObject("Analytics").AddComponent<TAnalytics>();
        return game;
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        return Fresh.Child(parent, name).AddComponent<T>();
    }

    static string Recorded()
    {
        // Joined with newlines so that a substring check can pin where a value ends, as the
        // ":Bridge\n" assertion does.
        return string.Join("\n", GameAnalytics.RecordedEvents);
    }

    [Fact]
    public void FinishedLevelSendsLevelTimesFocusedTargetsAndShapedHills()
    {
        Start();
        var game = CreateLevel<AnalyticsManagerGA>();
        var targets = new GameObject("Targets");
        var overview = Child<CameraTarget>(targets, "Overview");
        var bridge = Child<CameraTarget>(targets, "Bridge");
        // logTime is off for this target, and no expected event names it.
        Child<CameraTarget>(targets, "Debug View").logTime = false;
        var hills = new GameObject("Hills");
        var hillA = Child<Terraform>(hills, "Hill A");
        // Hill B is never dragged but still gets a Terraform Shaped line with 0; hills are named
        // as parent.child, e.g. Hills.Hill A.
        Child<Terraform>(hills, "Hill B");

        // At 0.5 s a frame, Overview is current for four frames (2) and Bridge for the two frames
        // before EndTransitionStarted (1). The last frame gives the 0.5 Memory Time, and the level
        // time of 3.5 equals seven frames.
        Fresh.Frames(1);
        LevelStats.Instance.CameraTarget = overview;
        Fresh.Frames(4);
        LevelStats.Instance.CameraTarget = bridge;
        // Two drags of the same hill give it a count of 2.
        LevelStats.Instance.DraggedHill(hillA);
        LevelStats.Instance.DraggedHill(hillA);
        Fresh.Frames(2);
        LevelStats.Instance.EndTransitionStarted();
        Fresh.Frames(1);
        game.LevelFinished();

        // Reporting is expected to have put a GameAnalytics object into the scene, since the test
        // creates none.
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameAnalytics>());
        Assert.Equal(new[]
        {
            "progression:Start:Level:01 Meadow:Progression",
            "design:Level:Time:Completed:01 Meadow:3.5",
            "design:Level:Hills Shaped:Completed:01 Meadow:0",
            "design:Level:Memory Time:Completed:01 Meadow:0.5",
            "progression:Complete:Level:01 Meadow:Progression:4",
            "design:Camera Target:Time:Completed:01 Meadow:Overview:2",
            "design:Camera Target:Time:Completed:01 Meadow:Bridge:1",
            "design:Camera Target:Activations:01 Meadow:Overview:1",
            "design:Camera Target:Activations:01 Meadow:Bridge:1",
            "design:Hill:Terraform Shaped:Completed:01 Meadow:Hills.Hill A:2",
            "design:Hill:Terraform Shaped:Completed:01 Meadow:Hills.Hill B:0",
        }, GameAnalytics.RecordedEvents);
        // One finished level is counted; the pause test expects this count to drop back to 0 once
        // the session is sent.
        Assert.Equal(1, LevelStats.numLevels);
    }

    [Fact]
    public void PauseSendsTheSessionAndQuitAbortsTheLevelFirst()
    {
        Start();
        var game = CreateLevel<AnalyticsManagerGA>();
        var bridge = Child<CameraTarget>(new GameObject("Targets"), "Bridge");
        Fresh.Frames(3);
        game.LevelFinished();
        // The first level's events are dropped so that only the events sent by the pause are
        // compared.
        GameAnalytics.RecordedEvents.Clear();

        EngineHost.SetPause(true);
        Fresh.Frames(4);
        EngineHost.SetPause(false);
        // Pausing sends the session with Levels 1 for the level finished above and resets the
        // level count.
        Assert.Equal(new[] { "design:Session:Time:1", "design:Session:Levels:1" }, GameAnalytics.RecordedEvents);
        Assert.Equal(0, LevelStats.numLevels);

        // The paused span is left out of the level time; the new session starts at the resume.
        GameAnalytics.RecordedEvents.Clear();
        LevelStats.Instance.CameraTarget = bridge;
        Fresh.Frames(2);
        Application.Quit();
        // One more frame lets the quit take effect; with Frames(2) that makes three 0.5 s frames,
        // which gives Bridge's 1.5 and the new session's 1.5.
        EngineHost.Step();
        string recorded = Recorded();
        Assert.Contains("design:Level:Time:Aborted:01 Meadow:2.5", recorded);
        Assert.Contains("design:Camera Target:Abort Screen:01 Meadow:Bridge\n", recorded);
        Assert.Contains("progression:Fail:Level:01 Meadow:Progression:2", recorded);
        Assert.Contains("design:Camera Target:Time:Aborted:01 Meadow:Bridge:1.5", recorded);
        // EndsWith shows that the session events come after the level's abort events.
        Assert.EndsWith("design:Session:Time:1.5\ndesign:Session:Levels:0", recorded);
    }

    [Fact]
    public void SenderSubmitsItsEventWithPropertyValuesWhenTheSubscribedEventFires()
    {
        Start();
        var game = CreateLevel<AnalyticsManagerGA>();
        var senderObject = new GameObject("Tutorial Analytics");
        // Kept inactive so that the sender's Awake and OnEnable run only after its event,
        // parameter and onEvent are filled in.
        senderObject.SetActive(false);
        var sender = senderObject.AddComponent<AnalyticsSender>();
        // Overwrites only the fields named in the JSON; the parameters array must already exist,
        // because the next line indexes it.
        JsonUtility.FromJsonOverwrite("{\"analyticsEvent\":\"Tutorial\"}", sender.analyticsEvent);
        sender.analyticsEvent.parameters[0] = new AnalyticsEvent.Data { name = "Shaped After", parameter = new AnalyticsProperty() };
        sender.analyticsEvent.parameters[0].parameter.Initialize(StatsManager.Instance, "levelTimeRounded");
        sender.onEvent.Initialize(game, "shapingStarted");
        senderObject.SetActive(true);
        Fresh.Frames(7);

        game.AnnounceShaping();

        Assert.Equal("design:Tutorial:Shaped After:3", GameAnalytics.RecordedEvents[GameAnalytics.RecordedEvents.Count - 1]);
    }

    [Fact]
    public void EventNamesAreJoinedCleanedAndValuesParsed()
    {
        Start();
        var analytics = new GameObject("Analytics").AddComponent<AnalyticsManagerGA>();

        // Each entry becomes one design event, Name:Key:Value. Only the number keeps its value
        // here, so the string, null and bool entries are sent without one.
        analytics.Submit("Shop", new Dictionary<string, object> { { "Buy", 3 }, { "Note", "abc" }, { "Skip", null }, { "Ok?", true } });
        // An empty event name or empty key is dropped together with its colon.
        analytics.Submit("", new Dictionary<string, object> { { "Key Only", 2.5f } });
        analytics.Submit("Name Only", new Dictionary<string, object> { { "", 1 } });
        // '/' and '#' become '_' in both the name and the key.
        analytics.Submit("Odd/Name", new Dictionary<string, object> { { "Hill#1", 1 } });
        Assert.Equal(new[]
        {
            "design:Shop:Buy:3", "design:Shop:Note", "design:Shop:Skip", "design:Shop:Ok?",
            "design:Key Only:2.5", "design:Name Only:1", "design:Odd_Name:Hill_1:1",
        }, GameAnalytics.RecordedEvents);

        GameAnalytics.RecordedEvents.Clear();
        analytics.SubmitProgression("World", AnalyticsManager.ProgressionType.Start);
        // Abort is sent as Fail, and the given score, here 7, is appended.
        analytics.SubmitProgression("World:Level", AnalyticsManager.ProgressionType.Abort, 7);
        analytics.SubmitProgression("World:Level:Part", AnalyticsManager.ProgressionType.Complete);
        Assert.Equal(new[]
        {
            "progression:Start:World", "progression:Fail:World:Level:7", "progression:Complete:World:Level:Part",
        }, GameAnalytics.RecordedEvents);
        // Four colon-separated parts are more than a progression accepts, so the call throws.
        Assert.Throws<FormatException>(() => analytics.SubmitProgression("A:B:C:D", AnalyticsManager.ProgressionType.Start));

        // A colon inside a level name would split the progression, so the name is cleaned first.
        Assert.Equal("Boss_Fight", analytics.CleanupNameString("Boss:Fight"));
    }

    [Fact]
    public void LoggingBackendLogsAbortedLevelsWithTheirNullValues()
    {
        Start();
        var game = CreateLevel<AnalyticsManagerUnity>();
        Fresh.Frames(3);
        // LoggingEnabled is static, so the finally block switches it off even if the abort throws.
        AnalyticsManager.LoggingEnabled = true;
        try
        {
            game.LevelAborted();
        }
        finally
        {
            AnalyticsManager.LoggingEnabled = false;
        }

        // A missing camera target is logged as none.
        Assert.Contains(EngineHost.Log, line => line.Contains("Analytics Event 'Camera Target':") && line.Contains("'Abort Screen:01 Meadow:none'"));
        Assert.Contains(EngineHost.Log, line => line.Contains("Analytics Event 'Level:01 Meadow:Progression':") && line.Contains("'Abort'") && line.Contains(": 1"));
        // This backend only logs; nothing is recorded by GameAnalytics.
        Assert.Empty(GameAnalytics.RecordedEvents);
    }

    [Fact]
    public void FeedbackAndStoreButtonsOpenTheirPagesWithoutFetching()
    {
        Start();
        var form = new GameObject("Feedback Form");
        // Built while inactive so that FeedbackForm starts only after its children and listeners
        // are in place.
        form.SetActive(false);
        Fresh.Child(form, "InputField");
        Fresh.Child(form, "Cancel");
        var feedback = form.AddComponent<FeedbackForm>();
        var thanks = Fresh.Child(form, "Thanks");
        thanks.SetActive(false);
        // The fixed argument true makes a submission run thanks.SetActive(true).
        feedback.onSubmitted.AddPersistentListener(thanks, "SetActive", true);
        var submit = Child<Button>(form, "Submit");
        submit.onClick.AddPersistentListener(feedback, "SubmitGoogleForm");
        form.SetActive(true);

        var store = new GameObject("Store").AddComponent<GoToStore>();
        var rate = Child<Button>(store.gameObject, "Rate");
        rate.onClick.AddPersistentListener(store, "RateApp");
        var link = new GameObject("Credits Link").AddComponent<OpenURL>();
        var credits = Child<Button>(link.gameObject, "Credits");
        credits.onClick.AddPersistentListener(link, "OpenURLNow");
        Fresh.Frames(1);

        Fresh.Click(submit.gameObject);
        // Submitting hides the input field and shows Thanks.
        Assert.False(form.transform.Find("InputField").gameObject.activeSelf);
        Assert.True(thanks.activeSelf);
        Fresh.Click(rate.gameObject);
        // This first click on Credits opens no page, since only three pages are expected; the
        // click after URL is set opens it.
        Fresh.Click(credits.gameObject);
        link.URL = "https://example.com/credits";
        Fresh.Click(credits.gameObject);

        Assert.Equal(new[]
        {
            "https://docs.google.com/forms/d/FEEDBACK_FORM_ID",
            "https://play.google.com/store/apps/details?id=com.example.game",
            "https://example.com/credits",
        }, EngineHost.OpenedUrls);
    }
}
