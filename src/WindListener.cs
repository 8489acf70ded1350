/*
 * Relays WindManager's wind to this object's force, torque and shader wind components, but only
 * while at least one VisibleEvent under the parent is on screen. A counter subscribes ApplyForce
 * to applyWind when the first one becomes visible and unsubscribes when the count falls to zero.
 * Each gust arrives after a delay that grows with the 2D distance from its origin.
 */
using UnityEngine;
using System.Collections;

public class WindListener : PooledDeactivatable 
{
	private ApplyForceController applyForceController;
	private ApplyTorqueController applyTorqueController;
	private ApplyWindToShader applyWindToShader;
	
	/// <summary>
	/// Number of VisibleEvents under the parent currently on screen.
	/// </summary>
	private int visibleCounter;
	private VisibleEvent[] visibleEvents;
	
	void Start () 
	{
		applyForceController = GetComponent<ApplyForceController>();
		applyTorqueController = GetComponent<ApplyTorqueController>();
		applyWindToShader = GetComponent<ApplyWindToShader>();
		// Searches from the parent, so sibling renderers count, and a parent is required.
		visibleEvents = transform.parent.GetComponentsInChildren<VisibleEvent>();
		for (int i = 0; i < visibleEvents.Length; i++)
		{
			visibleEvents[i].becameVisible.AddListener(OnBecameVisible);
			visibleEvents[i].becameInvisible.AddListener(OnBecameInvisible);
		}
		visibleCounter = 0;
	}

	void OnBecameInvisible()
	{
		if (null == WindManager.Instance)
		{
			return;
		}
		
		visibleCounter--;
		
		if (visibleCounter <= 0)
		{
			WindManager.Instance.applyWind -= ApplyForce;
		}
	}

	void OnBecameVisible()
	{
		if (null == WindManager.Instance)
		{
			return;
		}
		
		visibleCounter++;
		
		// Only the first visible renderer subscribes, so the handler is never added twice: with
		// two renderers the count goes 1 (subscribe), 2, 1, 0 (unsubscribe).
		if (visibleCounter == 1)
		{
			WindManager.Instance.applyWind += ApplyForce;
		}
	}
	
	void ApplyForce(Vector3 direction, float strength, Vector3 position, float delayScaler)
	{
		// Vector2.Distance ignores z; a distance of 10 with scaler 0.5 delays the gust 5 seconds.
		float delay = Vector2.Distance(position, transform.position) * delayScaler;
		
		if (delay <= 0)
		{
			SendOutWindData(direction, strength);
		}
		else
		{
			StartCoroutine(waitForInReach(direction, strength, delay));
		}
	}
	
	IEnumerator waitForInReach(Vector3 direction, float strength, float delay)
	{
		yield return new WaitForSeconds(delay);
		SendOutWindData(direction, strength);
	}

	void SendOutWindData(Vector3 direction, float strength)
	{
		// Checked at delivery, since a delayed gust can arrive after the component was disabled.
		if (!isActiveAndEnabled)
			return;
		
		// Missing components are skipped through Unity's object bool conversion.
		if (applyForceController)
			applyForceController.ApplyWind(direction, strength);
		
		if (applyTorqueController)
			applyTorqueController.ApplyWind(direction, strength);
		
		if (applyWindToShader)
			applyWindToShader.ApplyWind(direction, strength);
	}

	void OnDestroy()
	{
		if (null !=  WindManager.Instance)
		{
			WindManager.Instance.applyWind -= ApplyForce;
		}
		// The VisibleEvents may outlive this listener, so they stop calling it too.
		for (int i = 0; visibleEvents != null && i < visibleEvents.Length; i++)
		{
			visibleEvents[i].becameVisible.RemoveListener(OnBecameVisible);
			visibleEvents[i].becameInvisible.RemoveListener(OnBecameInvisible);
		}
	}
	
}
