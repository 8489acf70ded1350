/*
 * Hooks SendEvent into onEvent's Action and invokes myEvent then, requiring enabled, or
 * isActiveAndEnabled when checkActiveAndEnabled is set.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventSender : MonoBehaviour {
	public UnityEvent myEvent;
	public Subscription onEvent;
	public bool checkActiveAndEnabled = false;

	void Start() {
		onEvent.Action = SendEvent;
	}

	public void SendEvent() {
		if (!checkActiveAndEnabled && enabled || checkActiveAndEnabled && isActiveAndEnabled) {
			myEvent.Invoke();
		}
	}
}
