/*
 * Holds an event name and named property values; Submit gathers the values into a dictionary and
 * sends it through the AnalyticsManager singleton.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AnalyticsEvent {
    [SerializeField] string analyticsEvent;
    public Data[] parameters = new Data[1];

    [System.Serializable]
    public class Data {
        public string name;
        public AnalyticsProperty parameter;
    }

    public string EventName { get { return analyticsEvent; } }

    public void Submit() {
        Dictionary<string, object> eventData = new Dictionary<string, object>();

        foreach (Data data in parameters) {
            // Names must be distinct and non-null, since Dictionary.Add throws on a repeated or
            // null key.
            eventData.Add(data.name, data.parameter.Value);
        }

        AnalyticsManager.Instance.Submit(EventName, eventData);
    }
}
