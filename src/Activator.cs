/*
 * Shows or hides its own GameObject when one of three subscriptions fires. Start binds the
 * activate, deactivate and toggle actions and can hide the object straight away.
 */
using UnityEngine;

public class Activator : MonoBehaviour {

	public Subscription activateOnEvent;
	public bool deactivateOnStart;
	public Subscription deactivateOnEvent;
	public Subscription toggleOnEvent;

	// Use this for initialization
	void Start () {

		activateOnEvent.Action = Activate;
		deactivateOnEvent.Action = Deactivate;
		toggleOnEvent.Action = ToggleActive;

		if (deactivateOnStart) 
		{
			gameObject.SetActive(false);
		}
	}

	public void Activate()
	{
		gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	public void ToggleActive()
	{
		gameObject.SetActive(!gameObject.activeSelf);
	}
}
