/*
 * Lets a spline-bound object jump to another spline in front of it, in two modes. While the
 * shaping event is active and switchWhileShaping is set, Update casts a ray from the object toward
 * the main camera and switches to the first Hill hit that points to a different spline. Otherwise,
 * when the body is awake and spinning fast enough about z, Update switches at a precomputed
 * intersection if the object is just past it in its direction of travel. GetIntersections builds
 * that list, and it runs again whenever shaping ends or a switch happens.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwitchSplinesToFront : MonoBehaviour 
{

	[Range(0, 2)]
	[Tooltip("in meters. how far away we allow to switch after an intersection")]
	public float switchDistance = 1.0f;
	/// <summary>
	/// Threshold on the absolute angular velocity about z, in the rigidbody's units, that a switch
	/// at an intersection needs.
	/// </summary>
	public float switchSpeedThreshold = 1.0f;
	public float orthogonalOffset = 0.2f;

	public bool switchWhileShaping = true;

	/// <summary>
	/// Key x is the intersection's parameter on the current spline. Key y is the allowed switch
	/// window as a normalized parameter length. The value holds the other spline and its parameter
	/// there.
	/// </summary>
	[HideInInspector]
	public Dictionary<Vector2, Intersection> intersections = new Dictionary<Vector2, Intersection>();


	StayOnSpline stayOnSpline;

	bool shaping = false;
	/// <summary>
	/// Built only in CalculateRay, at shaping start and after each switch, so it stays fixed
	/// between those points even if the object moves.
	/// </summary>
	Ray rayToFront;

	Rigidbody body;
	void Start () 
	{
		stayOnSpline = GetComponent<StayOnSpline>();

		if(switchWhileShaping)
			GameController.Instance.shapingStarted.AddListener(OnShapingStarted);

		GameController.Instance.shapingDone.AddListener(OnShapingFinished);
		body = GetComponent<Rigidbody>();
	}
	
	void Update () 
	{
		if(stayOnSpline == null)
			return;

		if(shaping)
		{

			RaycastHit[] hits = Physics.RaycastAll(rayToFront, 200.0f, LayerMask.GetMask("Hill"));
			if(hits.Length > 0)
			{
				foreach (RaycastHit hit in hits) 
				{
					SplineReference splineReference = hit.collider.GetComponent<SplineReference>();
					if(splineReference != null)
					{				
						Spline spline = splineReference.FirstSpline;
						
						if(spline != null && spline != stayOnSpline.Spline)
						{			
							float myClosestParameter = stayOnSpline.Spline.GetClosestPointParam(transform.position);
							float secondParameter = spline.GetClosestPointParam(transform.position);

							SwitchSpline(myClosestParameter, spline, secondParameter);
							// Only the first qualifying hit is used, so at most one switch happens
							// per frame.
							break;
						}
					}
				}
			}
		}
		else if(intersections.Count > 0 && !body.IsSleeping())
		{
			if (Mathf.Abs(body.angularVelocity.z) > switchSpeedThreshold)
			{
				float myClosestParameter = stayOnSpline.Spline.GetClosestPointParam(transform.position);
				// Travel direction comes only from the sign of x velocity; zero counts as forward.
				int direction = body.velocity.x < 0 ? -1 : 1;

				foreach (Vector2 parameters in intersections.Keys)
				{
					Intersection intersection;
					if(AtIntersection(direction, myClosestParameter, parameters) && intersections.TryGetValue(parameters, out intersection))
					{
						SwitchSpline(myClosestParameter, intersection.other.Spline, intersection.other.Parameter);
						break;
					}
				}
			}
		}

	}

	public void GetIntersections()
	{
		if(stayOnSpline == null)
			return;

		// The same window width is stored in every key, because it depends only on the current
		// spline.
		float switchParameterDistance = stayOnSpline.Spline.ConvertDistanceToNormalizedParameter(switchDistance);
		intersections.Clear();
		SortedList<float, Intersection> list = stayOnSpline.Spline.GetComponent<SplineIntersector>().intersections;

		float myZ = stayOnSpline.Spline.transform.position.z;

		foreach(float parameter in list.Keys)
		{
			Intersection intersection;
			list.TryGetValue(parameter, out intersection);

			// Only non-transitional intersections whose other spline lies at a lower z than this
			// spline are kept.
			if(!intersection.other.transitional)
			{
				if(intersection.other.Position.z < myZ)
					intersections.Add(new Vector2(parameter, switchParameterDistance), intersection);
			}
		}
	}

	void OnShapingStarted()
	{
		shaping = true;
		CalculateRay();
	}

	void OnShapingFinished()
	{
		shaping = false;
		GetIntersections();
	}

	void CalculateRay()
	{
		Vector3 position = transform.position;
		// Lowers the ray origin by a quarter of the collider's height, since extents.y is half the
		// height.
		position.y -= transform.GetComponent<Collider>().bounds.extents.y/2.0f;
		rayToFront = new Ray(position, Camera.main.transform.position - position);
	}

	void SwitchSpline(float currentParameter, Spline otherSpline, float otherParameter)
	{
		Vector3 myVel = stayOnSpline.Spline.GetTangentToSpline(currentParameter).normalized;
		Vector3 otherVel = otherSpline.GetTangentToSpline(otherParameter);
		Vector3 inversedOtherVel = otherVel;
		// OrthoNormalize normalizes otherVel and turns inversedOtherVel into a unit vector
		// orthogonal to it. That vector sets the direction of the side offset.
		Vector3.OrthoNormalize(ref otherVel, ref inversedOtherVel);
		float dot = Vector3.Dot(myVel, otherVel);
		
		
		// The dot product of the two tangents is remapped with the input range (0,1) and output
		// range (1,0), and the result scales orthogonalOffset.
		float perpendicularness = MapFloat.Map(dot, new Vector2(0,1), new Vector2(1,0), true);           		    
		Vector3 offset = inversedOtherVel* perpendicularness * orthogonalOffset;
		stayOnSpline.CurrentOffset += offset;

		// The offset is added before Set, so it applies on the new spline. Intersections and the
		// ray are then rebuilt from the new position.
		stayOnSpline.Set(otherSpline, otherParameter);
		GetIntersections();
		if(switchWhileShaping)
			CalculateRay();
	}

	bool AtIntersection(int direction, float myParameter, Vector2 parameters)
	{
		// Example: with key (0.4, 0.05), moving forward matches 0.4 ≤ p < 0.45, and moving
		// backward matches 0.35 < p ≤ 0.4.
		float targetParameter = parameters.x + direction * parameters.y;
		return ( direction >= 0 && myParameter >= parameters.x && myParameter < targetParameter) ||
			     (direction < 0 && myParameter <= parameters.x && myParameter > targetParameter);
	}
}
