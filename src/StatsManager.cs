/*
 * Tracks level and session play time from real time since startup, and submits a Session analytics
 * event. The session fields are static, so a session begun by one instance persists across later
 * instances until it is submitted. Application pause submits the session and resume starts a new
 * one. Paused time is subtracted from level time only.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatsManager : SingletonBehavior<StatsManager> {
    private static bool hasSessionStarted = false;
    private static float sessionStartTime;

    private float levelStartTime;

    private static bool pauseOnLostFocus;
    private float timePaused;
    private float lastPauseTime;

    public float Time { get { return UnityEngine.Time.realtimeSinceStartup; } }

    void Start() {
        levelStartTime = Time;
        StartSession();
    }

    #region Timer
    private void Pause(bool pause) {
        if (pause) {
            // A lastPauseTime of 0 means not paused, so a repeated pause keeps the first start
            // time. For example, pausing at 100 s and resuming at 130 s adds 30 s to timePaused.
            if (lastPauseTime == 0) {
                lastPauseTime = Time;
            }
        } else {
            if (lastPauseTime > 0) {
                timePaused += Time - lastPauseTime;
            }
            lastPauseTime = 0;
        }
    }

    public float levelTime {
        get {
            return Time - levelStartTime - timePaused;
        }
    }

    public int levelTimeRounded {
        get {
            return Mathf.RoundToInt(levelTime);
        }
    }

    public float sessionTime {
        get {
            return Time - sessionStartTime;
        }
    }

    public float gameTime {
        get {
            float gameTime = 0;
            // Equals sessionTime, since the local starts at 0.
            return gameTime + sessionTime;
        }
    }
    #endregion

    #region Session
    private void StartSession() {
        if (!hasSessionStarted) {
            sessionStartTime = Time;
            hasSessionStarted = true;
        }
    }

    private void SubmitSessionData() {
        if(!hasSessionStarted) {
            return;
        }

        string eventName = "Session";

        Dictionary<string, object> eventData = new Dictionary<string, object>(2);
        eventData.Add("Time", sessionTime);
        eventData.Add("Levels", LevelStats.numLevels);

        AnalyticsManager.Instance.Submit(eventName, eventData);
        // Clearing the flag lets the next StartSession, on resume, restart the session clock.
        hasSessionStarted = false;
        LevelStats.ResetLevelCount();
    }
    #endregion

    #region MonoBehaviour Events
    void OnApplicationFocus(bool hasFocus) {
        if (!enabled)
            return;
        if (pauseOnLostFocus) {
            Pause(!hasFocus);
        }

        Log("OnApplicationFocus", hasFocus);
    }

    void OnApplicationPause(bool paused) {
        if (!enabled)
            return;
        Pause(paused);

        if (paused) {
            SubmitSessionData();
        } else {
            StartSession();
        }

        Log("OnApplicationPause", paused);
    }

    void OnApplicationQuit() {
        if (!enabled)
            return;
        // The level is reported as aborted before the session data is submitted.
        GameController.Instance.LevelAborted();
        SubmitSessionData();

        Log("OnApplicationQuit", true);
    }
    #endregion

    #region Helper Functions
    void Log(string type, bool state) {
    }
    #endregion
}
