/*
 * Analytics back end whose overrides all do nothing, so every submitted event and progression is
 * dropped without logging.
 */
using System.Collections.Generic;

public class AnalyticsManagerDummy : AnalyticsManager {
    public override void Submit(string eventName, IDictionary<string, object> eventData) {
    }

    public override void SubmitProgression(string progressionName, ProgressionType type) { }
    public override void SubmitProgression(string progressionName, ProgressionType type, int value) { }
}
