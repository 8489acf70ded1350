/*
 * Forwards game analytics to GameAnalytics. Submit turns each key/value pair of an event into a
 * design event named eventName:key, and attaches a float when the value's text parses as one.
 * SubmitProgression maps the progression type to a GameAnalytics status and splits a
 * colon-separated name into one to three tiers. Both paths then write an aligned log line through
 * the inherited Log. Awake creates the GameAnalyticsObject singleton before any event is sent.
 */
using GameAnalyticsSDK;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class AnalyticsManagerGA : AnalyticsManager
{
    /// <summary>
    /// CleanupNameString uses this to swap colons for underscores, so a name cannot add separators
    /// or tiers of its own.
    /// </summary>
    private Regex namePattern = new Regex(@"[\:]");
    /// <summary>
    /// Any character other than letters, digits, whitespace and - _ . : ( ) ! ? becomes '_' in
    /// design event names.
    /// </summary>
    private Regex eventPattern = new Regex(@"[^A-Za-z0-9\s\-_\.\:\(\)\!\?]");

    private void Awake()
    {
        SingletonBehaviorLazy<GameAnalyticsObject>.Instantiate(); // lazy instantiate
    }

    public override string CleanupNameString(string name)
    {
        return namePattern.Replace(name, "_");
    }

    public override void Submit(string eventName, IDictionary<string, object> eventData)
    {
        // An empty dictionary sends nothing, and LogAnalytics below logs nothing.
        foreach (var pair in eventData)
        {
            // GameAnalytics event parameters format: eventName:name:value, eventName::value, eventName:name or even eventName 
            string paramSeparator = eventName != string.Empty && pair.Key != string.Empty ? ":" : string.Empty;
            // The colon appears only when both parts are non-empty: event "Shop" with key "Buy"
            // gives "Shop:Buy", and with key "" gives "Shop".
            string gaEventName = eventName + paramSeparator + pair.Key;
            gaEventName = eventPattern.Replace(gaEventName, "_");
            float fValue;
            // A null or non-numeric value sends the event with no value: "3" is sent as 3f, while
            // "abc" is sent without a value.
            if (pair.Value != null && float.TryParse(pair.Value.ToString(), out fValue))
            {
                GameAnalytics.NewDesignEvent(gaEventName, fValue);
            }
            else
            {
                GameAnalytics.NewDesignEvent(gaEventName);
            }
        }

        LogAnalytics(eventName, eventData);
    }

    public override void SubmitProgression(string progressionName, ProgressionType type)
    {
        SubmitProgression(progressionName, type, false);
    }

    public override void SubmitProgression(string progressionName, ProgressionType type, int value)
    {
        SubmitProgression(progressionName, type, true, value);
    }

    /// <summary>
    /// submitValue separates a real value of 0 from no value at all, since value defaults to 0.
    /// </summary>
    private void SubmitProgression(string progressionName, ProgressionType type, bool submitValue, int value = 0)
    {
        GAProgressionStatus progressionStatus;
        switch (type)
        {
            case ProgressionType.Start:
                progressionStatus = GAProgressionStatus.Start;
                break;

            case ProgressionType.Abort:
                progressionStatus = GAProgressionStatus.Fail;
                break;

            case ProgressionType.Complete:
                progressionStatus = GAProgressionStatus.Complete;
                break;

            default:
                progressionStatus = GAProgressionStatus.Undefined;
                break;
        }

        // GameAnalytics Progression format: progressionName01:progressionName02:progressionName03
        string[] split = progressionName.Split(':');
        // "World1:Level3" gives two tiers. Four or more parts, such as "a:b:c:d", throw before
        // anything is logged.
        if (split.Length == 1)
        {
            if (submitValue)
            {
                GameAnalytics.NewProgressionEvent(progressionStatus, split[0], value);
            }
            else
            {
                GameAnalytics.NewProgressionEvent(progressionStatus, split[0]);
            }
        }
        else if (split.Length == 2)
        {
            if (submitValue)
            {
                GameAnalytics.NewProgressionEvent(progressionStatus, split[0], split[1], value);
            }
            else
            {
                GameAnalytics.NewProgressionEvent(progressionStatus, split[0], split[1]);
            }
        }
        else if (split.Length == 3)
        {
            if (submitValue)
            {
                GameAnalytics.NewProgressionEvent(progressionStatus, split[0], split[1], split[2], value);
            }
            else
            {
                GameAnalytics.NewProgressionEvent(progressionStatus, split[0], split[1], split[2]);
            }
        }
        else
        {
            throw new FormatException("from format progressionName: " + progressionName);
        }

        // Logs, for example, "World1:Level3:Complete" with the value, or with nothing when no
        // value was sent.
        LogAnalytics(progressionName + ":" + type.ToString(), submitValue ? value.ToString() : null);
    }

    protected override void LogAnalytics(string eventName, IDictionary<string, object> eventData)
    {
        foreach (var pair in eventData)
        {
            LogAnalytics(eventName + ":" + pair.Key, pair.Value == null ? null : pair.Value.ToString());
        }
    }

    private void LogAnalytics(string eventName, string data)
    {
        // {0,-80} left-aligns the quoted name in an 80-character column so the data lines up.
        Log(string.Format("Analytics Event: {0,-80}{1}", "'" + eventName + "'", data == null ? string.Empty : data));
    }
}
