/*
 * Trigger volume that moves an object tagged "Immovable" onto this component's spline. On entry it
 * reassigns the object's SplineAligned spline, then over zMoveDuration seconds Update moves the
 * object's z toward the spline's z plus the object's current z offset. At the end it snaps to that
 * z and has StayOnSpline recompute its offset. Only one object moves at a time.
 */
using UnityEngine;

public class SwitchSpline : MonoBehaviour 
{

	public Spline spline;
	public float zMoveDuration = 0.2f;

	Transform otherTransform;
	bool moveOnZ = false;
	float startZ, endZ;
	float startTime;

	void Start () 
	{
		
	}
	
	void Update () 
	{
		if(moveOnZ)
		{
			
			float timeDelta = Time.time - startTime;
			// Mathf.Lerp clamps t to [0,1], so frames after the duration stay at endZ. With a
			// duration of 0.2, a frame 0.1 s in puts z halfway.
			otherTransform.PositionZ(Mathf.Lerp(startZ, endZ, timeDelta/zMoveDuration));

			if(timeDelta > zMoveDuration)
			{
				otherTransform.PositionZ(endZ);
				StayOnSpline stay = otherTransform.GetComponent<StayOnSpline>();
				if(stay != null)
					stay.CalculateOffset();

				moveOnZ = false;
			}
		}

	}

	void OnTriggerEnter (Collider other) 
	{
		// The !moveOnZ check blocks a second object while one is still moving, because only one
		// transform is tracked.
		if(other.CompareTag("Immovable") && !moveOnZ)
		{
			SplineAligned aligned = other.GetComponent<SplineAligned>();
			if(aligned != null && aligned.Spline != spline)
			{
				aligned.Spline = spline;
				otherTransform = other.transform;
				startZ = otherTransform.position.z;
				endZ = spline.transform.position.z + aligned.CurrentOffset.z;

				startTime = Time.time;
				moveOnZ = true;

				// The object's spline has changed, so its stored intersection list is rebuilt for
				// the new spline.
				SwitchSplinesToFront switchOtherSpline = other.GetComponent<SwitchSplinesToFront>();
				if(switchOtherSpline != null)
					switchOtherSpline.GetIntersections();
			}
		}


	}
}
