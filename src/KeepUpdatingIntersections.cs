/*
 * Between a start and a stop subscription, reruns the Intersector's UpdateData at most once per
 * updateFrequency seconds, and forces one final update on stop.
 */
using UnityEngine;

[RequireComponent(typeof(Intersector))]
public class KeepUpdatingIntersections : MonoBehaviour
{
	public	Subscription startEvent;
	public	Subscription stopEvent;
	private	Intersector intersector;
	private bool keepUpdating;
	private	float lastUpdatetime;

	[Tooltip("Update every updateFrequency seconds")]
	public float updateFrequency = 0.1f;

	void Start()
	{
		intersector = GetComponent<Intersector>();
		startEvent.Action = StartUpdating;
		stopEvent.Action = StopUpdating;
	}

	void Update()
	{
		// lastUpdatetime starts at 0, so the first update happens as soon as Time.time passes
		// updateFrequency.
		if(keepUpdating && Time.time - lastUpdatetime > updateFrequency)
		{
			UpdateData();
		}
	}

	void UpdateData()
	{
		intersector.UpdateData();
		lastUpdatetime = Time.time;
	}

	void StartUpdating()
	{
		keepUpdating = true;
	}

	void StopUpdating()
	{
		// Force an update on stop
		UpdateData();

		keepUpdating = false;
	}
}
