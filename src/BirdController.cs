using UnityEngine;

public class BirdController : MonoBehaviour
{
	public GameObject[] ropes;
	public int birdAmount;

	private GameObject[] birds;

	[SerializeField]
	private GameObject
		birdPrefab;

	/// <summary>
	/// Half-height of the band a perched bird may move within before it takes off.
	/// </summary>
	[Range (0f, 5f)]
	public float yThreshold;

	[Range (0f, 5f)]
	public float flyEnableRate;

	[Range (0f, 50f)]
	public float	velocity;

	[Range (0f, 5f)]
	public float 	yMiddleNodeOffset;

	public float	animationSpeedMin;
	public float	animationSpeedMax;

	[Range (0f, 20f)]
	public float	pathRadius;

	/// <summary>
	/// x and y are rounded to ints and used as an inclusive range of rope indices.
	/// </summary>
	[Tooltip("which ropes birds shoudl sit on at startup")]
	public Vector2	startRopeIndices = Vector2.zero;

	void Start ()
	{		
		birds = new GameObject[birdAmount];

		for (int i = 0; i < birdAmount; ++i) {

			// randomize position on ropes
			float splinePos = Random.Range (0.1f, 0.9f);

			// get rope to add bob to
			int ropeNum = Random.Range (Mathf.RoundToInt (startRopeIndices [0]), Mathf.RoundToInt (startRopeIndices [1]) + 1);
			// A range outside the array is clamped onto the first or last rope, and a null rope
			// falls back to rope 0.
			ropeNum = Mathf.Clamp (ropeNum, 0, ropes.Length - 1);
			if (ropes [ropeNum] == null) {
				ropeNum = 0;
			}
			Spline spline = ropes [ropeNum].GetComponentInChildren<Spline> ();

			// ignore null spline, or spline on disabled object
			if (spline == null || !spline.isActiveAndEnabled) {
				// A skipped bird leaves a null entry in birds, so the array can hold fewer than
				// birdAmount objects.
				continue;
			}

			// get position for where to spawn the bob
			Vector3 position = spline.GetPositionOnSpline(splinePos);

			// spawn bob on spline
			GameObject bob = Instantiate (birdPrefab, position, transform.rotation);
			bob.GetComponentInChildren<StayOnSpline> ().Spline = spline;

			// set bob settings
			Bird b = bob.GetComponentInChildren<Bird> ();
			b.SetController (this);
			b.currentPos = position;
			b.currentSplinePos = splinePos;
			// The follow target starts on the bird so the first flight does not begin with a jump.
			b.target.transform.position = position;
			b.init = true;

			// add bob to list of created bobs
			birds [i] = bob;
		}
	}
}
