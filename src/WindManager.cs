/*
 * Generates wind gusts from the camera and broadcasts them through applyWind. Blowing phases of
 * random length around windDuration alternate with pauses around windPause, and two coroutines
 * start each other. While wind blows, an event is sent at most every delayBetweenWindEvents
 * seconds. Its strength oscillates inside the strength range, is shaped by strengthCurve over the
 * phase and scaled by time since the last event, and it comes with a direction and an origin
 * point. Without subscribers nothing is sent and no phase starts.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class WindManager : SingletonBehavior<WindManager> 
{
	public delegate void WindHandler(Vector3 direction, float strength, Vector3 position, float delayScaler);
	/// <summary>
	/// Listeners get direction, strength, gust origin and the delay scale to use.
	/// </summary>
	public event WindHandler applyWind;

	//for wind duration/uration variance
	[Range(1f, 60f),Tooltip("time of the wind pause after/before wind interval")]
	public float windPause = 10.0f;
	
	[Range(1f, 60f),Tooltip("time variance for the wind pause")]
	public float windPauseRange = 5.0f;
	
	[Range(1f, 60f),Tooltip("time of the wind duration")]
	public float windDuration = 10.0f;
	
	[Range(1f, 60f),Tooltip("time variance for the wind duration")]
	public float windDurationRange = 5.0f;
	
	/// <summary>
	/// When false, strengthRange is multiplied by 60 into a cached range.
	/// </summary>
	[Tooltip("wheter or not you are suppliying a strength range that is already multiplied with 60")]
	public bool fpsIndependentStrengthRange = false;
	
	//just flat out wind toggling
	[Space(10)]
	public bool windEnabled = true;

	//wind direction variance for randomization
	[Space(10)]
	[Tooltip("strength variance of the wind force")]
	public Vector2 strengthRange = new Vector2(10f, 30f);
	[Space(10)]
	[Tooltip("direction variance of the wind force - if randomized max/min are not used")]
	public Vector3 directionMax = new Vector3(1f, 1f, 0f);
	public Vector3 directionMin = new Vector3(1f, 0f, 0f);
	/// <summary>
	/// FormerlySerializedAs keeps values saved under the old field name. When true, the direction
	/// is purely left or right with a random sign; otherwise x and y are drawn between directionMin
	/// and directionMax.
	/// </summary>
	[FormerlySerializedAs("randomizeDirection")]
	public bool leftOrRight = true;
	
	//some factors for the sinus alg
	//for strength 
	public float sinSpeed1 = 7.6f;
	/// <summary>
	/// Evaluated from 0 to 1 across each blowing phase.
	/// </summary>
	public AnimationCurve strengthCurve = new AnimationCurve();
	
	//wind delay variance for different distances to zero
	[Space(10)]
	[Range(0,1f),Tooltip("scales the delay for each wind listener")]
	public float delayScaler = 0.5f;
		
	//private vars
	private Vector2 fpsIndStrengthRange;
	/// <summary>
	/// Paused and blowing are the two phase flags the coroutines flip.
	/// </summary>
	private bool windPaused = false;
	private bool windBlowing = false;
	private float currentDuration = 0f;
	private float currentStartTime = 0f;

	//basic stuff
	private Camera cam;
	private Vector3 position;
	private Vector3 direction;
	/// <summary>
	/// Negative so that, multiplied by the negated direction, it gives positive screen coordinates:
	/// direction.x of -1 maps to x = +diagonal, off the right side.
	/// </summary>
	private float negScreenDiagonal;
	private float lastWindTime;

	[Range(0,10)]
	[Tooltip("Delay beween events (s)")]
	public float delayBetweenWindEvents = 0.125f;

	// Use this for initialization
	void Start () 
	{
		cam = GetComponent<Camera>();		
		negScreenDiagonal = -Mathf.Sqrt(cam.pixelHeight*cam.pixelHeight + cam.pixelWidth*cam.pixelWidth);
		// test for FPS-independent strength range
		OnValidate();
	}

	public void OnValidate()
	{
		if (!fpsIndependentStrengthRange)
		{
			fpsIndStrengthRange = strengthRange * 60;
		}
	}
	
	void FixedUpdate () 
	{	
		if (windEnabled && !windPaused) 
		{
			SendWindEvent();
		}
	}
	
	void SendWindEvent()
	{
		if (this.applyWind == null)
		{
			return;
		}

		// The first event after a pause starts a new blowing phase.
		if (!windBlowing) {
			windBlowing = true;
			currentStartTime = Time.time;
			lastWindTime = currentStartTime;
			if (leftOrRight) {
				int dir = 1;	
				float side = UnityEngine.Random.Range(0,1f);
				if (side > 0.5f) dir = -1;
				// The z component is the negated camera z, 10 for a camera at z = -10, used as the
				// depth in ScreenToWorldPoint.
				direction = -new Vector3(dir,0,cam.transform.position.z);			
			}
			else {
				direction = -new Vector3(UnityEngine.Random.Range(directionMin.x, directionMax.x), 
										 UnityEngine.Random.Range(directionMin.y, directionMax.y), 
										 cam.transform.position.z);
			}
			// StartCoroutine runs up to the first yield at once, so currentDuration is set before
			// the curve below divides by it.
			StartCoroutine(waitForDurationOver());
		}

		// only apply upon a max. rate of events.
		if (Time.time - lastWindTime < delayBetweenWindEvents) return;

		// basically just apply our wind event
		if (this.applyWind != null && windBlowing) 
		{
			//calculate how much force we need
			Vector2 strengthVariance = (fpsIndependentStrengthRange ? strengthRange : fpsIndStrengthRange);
			float funcMean1 = (Mathf.Sin(Time.time*sinSpeed1)+1)/2;
			// With range (600, 1800) and a sine factor of 0.5, the strength is 1200.
			float windStrength = strengthVariance.x + funcMean1 * (strengthVariance.y - strengthVariance.x);
	
			windStrength *= strengthCurve.Evaluate((Time.time-currentStartTime)/currentDuration);

			//effectively integrating the wind strength over the time since it's last update
			windStrength *= Time.time - lastWindTime;
			lastWindTime = Time.time;

			//calculated in wind direction inverse
			position = cam.ScreenToWorldPoint(new Vector3(direction.x*negScreenDiagonal, direction.y*negScreenDiagonal, direction.z));
			// The origin is moved onto the camera's z plane after projection.
			position.z = cam.transform.position.z;

			applyWind(direction, windStrength, position, delayScaler);
		}
	}
	
	IEnumerator waitForPauseOver()
	{
		// For example 10 ± 5 gives a pause of 5 to 15 seconds.
		yield return new WaitForSeconds(UnityEngine.Random.Range(windPause-windPauseRange, windPause+windPauseRange));
		windPaused = false;
	}
	
	IEnumerator waitForDurationOver()
	{
		currentDuration = UnityEngine.Random.Range(windDuration-windDurationRange, windDuration+windDurationRange);
		yield return new WaitForSeconds(currentDuration);
		windBlowing = false;
		// Ending a phase pauses the wind; the pause coroutine clears the flag later.
		windPaused = true;
		StartCoroutine(waitForPauseOver());
	}
	
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(position,direction);
	}
}
