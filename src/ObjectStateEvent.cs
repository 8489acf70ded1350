/*
 * Exposes the object's Start, OnEnable, OnDisable and OnDestroy callbacks as UnityEvents, and
 * offers destroy and clone methods that these or other events can call.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Diagnostics;

public class ObjectStateEvent : MonoBehaviour {
    public bool log;

    public UnityEvent onStart = new UnityEvent();
    public UnityEvent onEnable = new UnityEvent();
    public UnityEvent onDisable = new UnityEvent();
    public UnityEvent onDestroy = new UnityEvent();

    public void DestroyObject() {
        Destroy(gameObject);
    }

    public void CloneObject() {
        // The clone carries this component too, so its own events fire for its own lifecycle.
        Instantiate(gameObject);
    }

    void Start() {
        onStart.Invoke();
    }

    void OnEnable() {
        onEnable.Invoke();
    }

    void OnDisable() {
        onDisable.Invoke();
    }

    void OnDestroy() {
        onDestroy.Invoke();
    }

    /// <summary>
    /// Calls to Log are compiled only into editor and development builds.
    /// </summary>
    [Conditional("DEVELOPMENT_BUILD")]
    [Conditional("UNITY_EDITOR")]
    void Log(string eventName, UnityEvent sentEvent) {
        if (log) {
            sentEvent.PrintSubscriptions(string.Format("ObjectStateEvent.{0}() event", eventName));
        }
    }
}
