/*
 * Sends a spline-moving character back home once three conditions hold: home is within
 * goHomeThreshold, it is visible from the main camera past "Hill" colliders, and a route reaches
 * it. Distance is polled by a timer coroutine. Visibility is checked at Start and when the
 * controller reports shaping done, and reachability only then, so no trip starts before the first
 * shaping is finished. While heading home, any FollowCharacter is switched off, and it is switched
 * back on when the conditions fail. Reaching home deactivates the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;

[RequireComponent(typeof(MoveOnSpline))]
public class WantsToGoHome : MonoBehaviour 
{
	public Transform home;
	public float goHomeThreshold = 30f;
	public float checkHomeDistanceInterval = 0.33f;

	public bool closeToHome = false;
	public bool homeVisible = false;
	public bool homeReachable = false;

	private bool disabledFollow = false;
	private GameController controller;
	private MoveOnSpline mover;
	private FollowCharacter follow;
	/// <summary>
	/// Cached square, so changing goHomeThreshold after Start has no effect.
	/// </summary>
	private float goHomeThresholdSquared;
	private Coroutine checkDistanceRoutine;
	
	void Start ()
	{
		mover = GetComponent<MoveOnSpline>();
		follow = GetComponent<FollowCharacter>();
		controller = GameObject.FindObjectOfType<GameController>();
		controller.shapingDone.AddListener(OnShapingStopped);
		
		goHomeThresholdSquared = goHomeThreshold * goHomeThreshold;
		
		CheckHomeVisibility();	
		checkDistanceRoutine = StartCoroutine(CheckDistanceToHomeRoutine());
	}
	
	void OnDisable()
	{
		StopCoroutine(checkDistanceRoutine);
		controller.shapingDone.RemoveListener(OnShapingStopped);
	}
	
	void GoHome()
	{
		if (closeToHome && homeVisible && homeReachable)
		{
			if (follow != null)
			{
				follow.enabled = false;
				disabledFollow = true;
			}
			// Each check restarts the move, so the listeners of the last one are removed first.
			mover.targetReached.RemoveListener(OnHomeReached);
			mover.stoppedMoving.RemoveListener(OnHomeCancelled);
			// The mover takes home as a screen point.
			mover.MoveTo(Camera.main.WorldToScreenPoint(home.position), true);
			mover.targetReached.AddListener(OnHomeReached);
			mover.stoppedMoving.AddListener(OnHomeCancelled);
		}
		else if (follow != null && disabledFollow && !follow.enabled)
		{
			follow.enabled = true;
		}
	}
	
	void OnShapingStopped()
	{
		CheckHomeVisibility();
		CheckHomeReachable();
		CalculateDistanceToHome();
		
		GoHome();
	}
	
	void CheckHomeVisibility()
	{
		string[] mask = { "Hill"};
		int hillMask = LayerMask.GetMask(mask);

		Vector3 toHome = home.position - Camera.main.transform.position;
		Ray ray = new Ray(Camera.main.transform.position, toHome.normalized);
		RaycastHit hit;
		// Home counts as hidden if any Hill collider lies between camera and home; the ray length
		// stops things behind home from counting.
		homeVisible = !Physics.Raycast(ray, out hit, toHome.magnitude, hillMask);
	}
	
	void CalculateDistanceToHome()
	{
		Vector3 toHome = home.position - transform.position;
		closeToHome = toHome.sqrMagnitude < goHomeThresholdSquared;
	}

	void CheckHomeReachable()
	{
		// The route search is skipped when home is not visible.
		homeReachable = homeVisible && mover.GetComponent<RouteFinder>().SearchRoute(home.GetComponent<StayOnSpline>());
	}
	
	IEnumerator CheckDistanceToHomeRoutine()
	{
		while (enabled)
		{
			CalculateDistanceToHome();
			GoHome();
			yield return new WaitForSeconds(checkHomeDistanceInterval);
		}
	}
	
	protected void OnDrawGizmosSelected() {
	}

	void OnHomeReached()
	{
		// Deactivation triggers OnDisable, which stops the polling and removes the shaping
		// listener.
		gameObject.SetActive(false);
	}

	void OnHomeCancelled()
	{
		// Only the reached listener is dropped here; the stopped listener stays until the next
		// GoHome removes it.
		mover.targetReached.RemoveListener(OnHomeReached);
	}
}
