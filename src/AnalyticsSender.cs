/*
 * Component that submits its configured analytics event, and in Awake makes Submit the action of
 * its onEvent subscription.
 */
using UnityEngine;

public class AnalyticsSender : MonoBehaviour {
    public AnalyticsEvent analyticsEvent;

    public Subscription onEvent;

    [Button("Submit")]
    public ButtonCallback submit;

    void Awake() {
        onEvent.Action = Submit;
    }

    public void Submit() {
        analyticsEvent.Submit();
    }
}
