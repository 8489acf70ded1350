/*
 * Switches the spline mesh to segmentsWhenUpdated segments during an update and restores the
 * original count when any child draggable stops being dragged.
 */
using UnityEngine;

[RequireComponent(typeof(SplineMesh))]
[RequireComponent(typeof(Spline))]
public class SplineUpdater : MonoBehaviour
{
	public int segmentsWhenUpdated;

	SplineMesh splineMesh;
	int initialSegmentCount;
	Spline spline;
	bool update;

	DraggableEvents[] draggables;
	// Use this for initialization
	void Start () 
	{
		splineMesh = GetComponent<SplineMesh>();
		// Captured once in Start, so EndUpdate always restores this value.
		initialSegmentCount = splineMesh.segmentCount;
		spline = GetComponent<Spline>();
		draggables = GetComponentsInChildren<DraggableEvents>();

		foreach(var d in draggables)
		{
			d.stopDragged += EndUpdate;
		}
	}


	public void BeginUpdate(Vector3 tapWorldPos)
	{
		splineMesh.segmentCount = segmentsWhenUpdated;
		update = true;
	}

	public void Update()
	{
	}

	public void EndUpdate()
	{
		splineMesh.segmentCount = initialSegmentCount;
		update = false;
	}

	void OnDestroy()
	{
		// Null when Start never ran, so there is nothing to unsubscribe.
		if(draggables == null)
			return;
		
		foreach(var d in draggables)
		{
			d.stopDragged -= EndUpdate;
		}
	}
}
