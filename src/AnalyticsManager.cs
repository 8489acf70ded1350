/*
 * Abstract singleton base for analytics back ends: subclasses implement event and progression
 * submission, and can use the shared logging, which prints only while the static LoggingEnabled
 * flag is true.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AnalyticsManager : SingletonBehavior<AnalyticsManager> {
    public enum ProgressionType { Start = 0, Abort, Complete }
    public static bool LoggingEnabled = false;

    public abstract void Submit(string eventName, IDictionary<string, object> eventData);
    public abstract void SubmitProgression(string progressionName, ProgressionType type);
    public abstract void SubmitProgression(string progressionName, ProgressionType type, int value);

    public virtual string CleanupNameString(string name) {
        return name;
    }

    protected virtual void LogAnalytics(string eventName, IDictionary<string, object> eventData) {
        string log = string.Format("Analytics Event '{0}':", eventName);
        foreach (KeyValuePair<string, object> parameter in eventData) {
            // Each key is quoted and left-aligned in a 20-character column, e.g. key score with
            // value 5 becomes a line with 'score' padded to 20 characters, then ': 5'.
            log += string.Format("\n\t{0,-20}: {1}", "'" + parameter.Key + "'", parameter.Value);
        }
        Log(log);
    }

    protected void Log(string log) {
        if (LoggingEnabled) {
            Debug.Log(log);
        }
    }
}
