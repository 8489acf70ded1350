/*
 * Moves a bird between ropes. While perched, it rides a rope spline. When its saved perch height
 * drifts too far from its actual height, or TriggerFly is called, it picks the next rope, lays out
 * three path nodes and chases a target object with physics on. It lands within
 * targetReachedDistance of the end node, reattaches to the rope and waits flyEnableRate seconds
 * before it can fly again. SetController must run before init is set, since each update reads the
 * controller's settings.
 */
using UnityEngine;
using System.Collections;

public class Bird : MonoBehaviour
{
	private BirdController controller;
	public Animator animator;

	public GameObject target;

	/// <summary>
	/// Path nodes: index 0 is the take-off point, 1 the raised midpoint and 2 the landing point on
	/// the destination rope.
	/// </summary>
	public GameObject[] nodes;
	private GameObject	finalTarget;
	private Vector3		finalPos;
	private float		finalSplinePos;

	public Vector3	currentPos;
	public float	currentSplinePos;

	[Range (0.01f, 0.5f)]
	
	public float	targetReachedDistance = 0.1f;

	private bool	targetSet = false, flyEnabled = true, isFlying = false;

	public float 	DistanceToTarget {
		get{ return Vector3.Distance (transform.position, nodes [2].transform.position); }
	}

	/// <summary>
	/// Index of the next rope in controller.ropes; RequestTarget walks it back and forth across the
	/// array.
	/// </summary>
	private int 	counter = 1;
	private bool	reverse = false;

	private float			updateFlightPathThreshold = 0.333f;
	private Spline			flightPathSpline;
	private float			updateFlightPathCounter = 0f;

	public bool				init = false;

	void Update ()
	{
		if (init) {
			
			// A bird takes off when its saved perch height differs from its real height by more
			// than a band. LerpThreshold narrows that band from yThreshold to half of it. For
			// example, yThreshold 1 and currentSplinePos 0.25 give a band of 0.75.
			if (isFlying && flyEnabled) {
				Flying ();
			} else if (currentPos.y < LerpThreshold (transform.position.y - controller.yThreshold, transform.position.y - controller.yThreshold / 2, currentSplinePos) ||
			           currentPos.y > LerpThreshold (transform.position.y + controller.yThreshold, transform.position.y + controller.yThreshold / 2, currentSplinePos)) {

				if (!isFlying && flyEnabled) {
					isFlying = true;
					Flying ();
				}
			}				
		}
	}

	private void Flying ()
	{
		if (!targetSet) {

			// get target to fly towards
			RequestTarget ();

			// set position of nodes a, b and c
			nodes [0].transform.position = transform.position;
			Vector3 middle = Vector3.Lerp (transform.position, finalPos, 0.5f);
			middle.y += controller.yMiddleNodeOffset;
			nodes [1].transform.position = middle;

			nodes [2].transform.position = finalPos;
			nodes [2].GetComponent<StayOnSpline> ().Spline = finalTarget.GetComponentInChildren<Spline> ();

			target.transform.position = transform.position;
			SplineAnimator splineAnimator = target.GetComponent<SplineAnimator> ();
			splineAnimator.passedTime = 0f;
			flightPathSpline = splineAnimator.spline;

			updateFlightPathCounter = 0f;


			// stop StayOnSpline behaviour
			GetComponent<StayOnSpline> ().enabled = false;

			// enable physics
			GetComponent<Rigidbody> ().isKinematic = false;

			// all set, trigger target reached on frames when on spline && target set
			targetSet = true;
			animator.SetTrigger ("tapOrEnvironment");

			// set random animation speed
			animator.speed = Random.Range (1f, 3f);
			
		} else {
			
			// spline extrapolation continuous update
			updateFlightPathCounter += Time.deltaTime;
			// The flight spline is rebuilt about three times a second rather than every frame,
			// which keeps the path in step with the node positions.
			if (updateFlightPathCounter > updateFlightPathThreshold) {
				flightPathSpline.UpdateSpline ();
				updateFlightPathCounter = 0f;
			}

			float		step = controller.velocity * Time.deltaTime;
			// Advancing stops while the bird is within pathRadius of the target object, so the
			// bird trails it instead of sitting on it.
			if (Vector3.Distance (transform.position, target.transform.position) > controller.pathRadius) {
				transform.position = Vector3.MoveTowards (transform.position, target.transform.position, step);
			}


			// check for target reached
			if (DistanceToTarget <= targetReachedDistance) {

				// flying is complete now
				flyEnabled = false;
				// Take-off is blocked for flyEnableRate seconds, and clearing targetSet sends the
				// next flight through the setup branch again.
				StartCoroutine ("WaitForFlyEnabled");
				isFlying = false;

				targetSet = false;

				// aligned to end rope
				GetComponent<StayOnSpline> ().Spline = finalTarget.GetComponentInChildren<Spline> ();
				GetComponent<StayOnSpline> ().enabled = true;

				// disable physics
				GetComponent<Rigidbody> ().isKinematic = true;

				// animator settings
				currentSplinePos = finalSplinePos;
				// Storing the landed position resets the baseline that Update compares against
				// before the next take-off.
				currentPos = transform.position;
				animator.SetTrigger ("tapOrEnvironment");
			}
		}
	}

	public void SetController (BirdController birdController)
	{
		controller = birdController;
	}

	private void RequestTarget ()
	{		
		// Walks the ropes back and forth. With three ropes and counter starting at 1, the picks
		// are 1, 2, 1, 0, 1, 2.
		if (counter >= controller.ropes.Length) {
			// if out of ropes then reverse sequence
			reverse = true;
			counter -= 2;

		} else if (counter < 0) {
			// if out of ropes then reverse sequence
			reverse = false;
			counter += 2;
		}


		if (!reverse) {
			finalTarget = controller.ropes [counter++];
		} else {
			finalTarget = controller.ropes [counter--];
		}



		// find position on spline
		finalSplinePos = Random.Range (0.1f, 0.9f);
		finalPos = finalTarget.GetComponentInChildren<Spline> ().GetPositionOnSpline (finalSplinePos);
		finalPos.y += GetComponent<StayOnSpline> ().offset.y;


		// flip scale as necessary
		Vector3 localScale = transform.localScale;
		// Mirrors the bird on X when the landing point lies on the side opposite to the one it
		// faces.
		if (finalPos.x < transform.position.x && transform.localScale.x > 0f
		    || finalPos.x > transform.position.x && transform.localScale.x < 0f) {
			localScale.x *= -1f;
		}
		transform.localScale = localScale;
	}

	/// <summary>
	/// Maps spline position to a lerp factor: 0.25 gives 0.5, 0.7 gives 0.6, and 0.5 or 0.9 give 1,
	/// where Mathf.Lerp clamps.
	/// </summary>
	float LerpThreshold (float a, float b, float x)
	{
		if (x > 0.5f) {
			x -= 0.4f;
		}
		return Mathf.Lerp (a, b, x * 2);
	}

	IEnumerator WaitForFlyEnabled ()
	{
		yield return new WaitForSeconds (controller.flyEnableRate);
		flyEnabled = true;
	}

	/// <summary>
	/// Projects the target object onto the straight line from node 0 to node 2 and returns that
	/// foot point.
	/// </summary>
	Vector3 FindNormalPoint ()
	{
		Vector3 a = nodes [0].transform.position;
		Vector3 b = nodes [2].transform.position;
		Vector3 c = target.transform.position - a;
		Vector3 d = b - a;
		d.Normalize ();
		d *= Vector3.Dot (c, d);
		Vector3 normalPoint = a + d;
		return normalPoint;
	}

	/// <summary>
	/// Setting both flags makes the next Update call Flying, which runs setup first when no target
	/// is set.
	/// </summary>
	public void TriggerFly ()
	{
		isFlying = true;
		flyEnabled = true;
	}
}
