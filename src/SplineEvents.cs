/*
 * Gathers a spline's shaping events as UnityEvents that other components subscribe to through the
 * Add and Remove pairs. Shape updates are detected in LateUpdate by comparing the spline's
 * UpdateFrame with the current frame. The other events are raised by callers through the public
 * methods, and some of these also report to GameController.
 */
using UnityEngine;
using UnityEngine.Events;

public class SplineEvents : MonoBehaviour 
{

	[SerializeField]
	UnityEvent
		shapingStarted,
		shapeUpdated,
		shapingStopped,
		shapingRevoked,
		shapingDone,
		snapChanged,
		intersectionsUpdated;

	Spline spline;
	/// <summary>
	/// Frame of Start; LateUpdate ignores updates up to and including that frame.
	/// </summary>
	int firstFrame;
	// Use this for initialization
	void Start () 
	{
		spline = GetComponent<Spline>();
		firstFrame = Time.frameCount;
	}
	
	#region add
	public void AddShapingStarted(UnityAction action)
	{
		shapingStarted.AddListener(action);
	}

	public void AddShapeUpdated(UnityAction action)
	{
		shapeUpdated.AddListener(action);
	}

	public void AddShapingStopped(UnityAction action)
	{
		shapingStopped.AddListener(action);
	}

	public void AddShapingRevoked(UnityAction action)
	{
		shapingRevoked.AddListener(action);
	}

	public void AddShapingDone(UnityAction action)
	{
		shapingDone.AddListener(action);
	}

	public void AddSnapped(UnityAction action)
	{
		snapChanged.AddListener(action);
	}

	public void AddIntersectionsUpdated(UnityAction action)
	{
		intersectionsUpdated.AddListener(action);
	}
	#endregion

	#region remove
	public void RemoveShapingStarted(UnityAction action)
	{
		shapingStarted.RemoveListener(action);
	}
		
	public void RemoveShapeUpdated(UnityAction action)
	{
		shapeUpdated.RemoveListener(action);
	}

	public void RemoveShapingStopped(UnityAction action)
	{
		shapingStopped.RemoveListener(action);
	}

	public void RemoveShapingRevoked(UnityAction action)
	{
		shapingRevoked.RemoveListener(action);
	}

	public void RemoveShapingDone(UnityAction action)
	{
		shapingDone.RemoveListener(action);
	}

	/// <summary>
	/// Removes a handler added with AddSnapped.
	/// </summary>
	public void RemoveSsnapped(UnityAction action)
	{
		snapChanged.RemoveListener(action);
	}

	public void RemoveIntersectionsUpdated(UnityAction action)
	{
		intersectionsUpdated.RemoveListener(action);
	}
	#endregion

	public void ShapingStarted()
	{
		// GameController is told before the listeners run, whereas ShapingDone and SnapChanged
		// notify it after their listeners.
		GameController.Instance.AnnounceShaping();
		shapingStarted.Invoke();
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		//firstframe weil shapingstarted sonst direkt nochmal nachgelaufen hat
		if(spline.UpdateFrame == Time.frameCount && Time.frameCount > firstFrame)
			ShapeUpdated();
	}

	void ShapeUpdated()
	{
		// Raised only from LateUpdate, at most once per frame in which the spline changed.
		shapeUpdated.Invoke();
	}

	public void ShapingStopped()
	{
		shapingStopped.Invoke();
	}

	public void ShapingRevoked()
	{
		shapingRevoked.Invoke();
	}

	public void ShapingDone()
	{
		shapingDone.Invoke();
		GameController.Instance.AnnounceShapingDone();
	}

	public void SnapChanged()
	{
		snapChanged.Invoke();
		GameController.Instance.AnnounceSnapChanged();
	}

	public void IntersectionsUpdated()
	{
		intersectionsUpdated.Invoke();
	}
}
