/*
 * Analytics back end whose Submit only logs the event; both progression overloads turn their
 * arguments into a one-entry event and route it through Submit.
 */
using System.Collections.Generic;

public class AnalyticsManagerUnity : AnalyticsManager {
    public override void Submit(string eventName, IDictionary<string, object> eventData) {
        LogAnalytics(eventName, eventData);
    }

    public override void SubmitProgression(string progressionName, ProgressionType type) {
        Dictionary<string, object> eventData = new Dictionary<string, object>(1);
        eventData.Add(type.ToString(), string.Empty);
        this.Submit(progressionName, eventData);
    }

    public override void SubmitProgression(string progressionName, ProgressionType type, int value) {
        Dictionary<string, object> eventData = new Dictionary<string, object>(1);
        // Example: ("Level1", Complete, 3) submits event Level1 with data {Complete: 3}.
        eventData.Add(type.ToString(), value);
        this.Submit(progressionName, eventData);
    }
}
