/*
 * Fires delayFinished once a duration has passed after a start. A start can come from waking, from
 * enabling, from the subscription, from the inspector button or from a direct call. Only one delay
 * runs at a time: starting again restarts the wait.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class Delay : MonoBehaviour
{
	public bool delayOnWake;
	public bool delayOnEnable;
	public float duration = 1;
	public Subscription startDelayOn;

	[Button("StartDelay")]
	public ButtonCallback startDelay;
	public UnityEvent delayFinished;

	protected virtual float Duration{
		get {return this.duration;}
	}

	/// <summary>
	/// Subscribing here means the subscription can trigger delays even before OnEnable.
	/// </summary>
	void Awake() {
		if (this.delayOnWake) {
			this.StartDelay();
		}
		this.startDelayOn.Action = this.StartDelay;
	}

    void OnEnable() {
		if (this.delayOnEnable) {
			this.StartDelay();
		}
	}

    public void StartDelay() {
		// An inactive or disabled component ignores the request, since it cannot run coroutines.
		if (!this.isActiveAndEnabled) {
			return;
		}
        // A pending wait is stopped, so calling again restarts the full duration rather than
        // queueing a second event.
        if (this.routine != null) {
			this.StopCoroutine(this.routine);
		}
		this.routine = this.StartCoroutine(this.RunDelay());
    }

    Coroutine routine;
    IEnumerator RunDelay() {
		// Duration is read when each wait begins, so overrides can vary it per start.
		yield return new WaitForSeconds(this.Duration);
		this.routine = null;
		if (this.delayFinished != null) {
			this.delayFinished.Invoke();
		}
    }

    public void CancelDelay() {
		if (this.routine!= null) {
			this.StopCoroutine(this.routine);
		}
    }
}
