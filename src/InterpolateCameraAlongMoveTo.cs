using UnityEngine;

/// <summary>
/// From the current MoveTo start position, interpolate the camera between the current position and the predefined target.
/// Once finished interpolating, it sets the camera at the target. 
/// This is useful when something enters the screen from off-screen, but needs to reposition the camera once the animation completes.
/// </summary>
public class InterpolateCameraAlongMoveTo : MonoBehaviour {


	public Transform from;
	public	CameraTarget to; //< The target position to interpolate the camera
	public	Subscription startEvent; //< Start when this event occurs. If nothing is set, it starts when the parent MoveTo action occurs

	private MoveTo moveTo; //< The MoveTo in this scene object

	private Vector3 startPosition; //< The start position of this scene object
	private Vector3 cameraStartPosition; //< The camera position when starting interpolation

	private bool started;

	// Use this for initialization
	void Start () {

		moveTo = GetComponent<MoveTo>();

		if(moveTo)
		{
			if(startEvent != null)
			{
				// A given start event replaces the MoveTo start listener, so only one of the two
				// triggers interpolation.
				startEvent.Action = OnStart;
			}
			else
			{
				moveTo.startedEvent.AddListener(OnStart);
			}
			moveTo.finishEvent.AddListener(OnFinished);

			// Any camera MoveTo finishing stops this interpolation so they don't fight over the
			// camera.
			Camera.main.GetComponent<MoveTo>().finishEvent.AddListener(OnCameraMovedExternally);
		}
	}
	
	void OnDestroy()
	{
		// The camera outlives this scene object, so it stops calling it.
		if(moveTo && Camera.main != null)
		{
			Camera.main.GetComponent<MoveTo>().finishEvent.RemoveListener(OnCameraMovedExternally);
		}
	}

	public void OnStart()
	{
		started = true;

		startPosition = transform.position;

		if(from != null)
		{
			cameraStartPosition = from.position;
		}
		else
		{
			// Without a from transform the camera begins from wherever it is at start.
			cameraStartPosition = Camera.main.transform.position;
		}
	}

	public void OnFinished()
	{
		// A camera move that ended the interpolation keeps the camera where it put it.
		if (!started) return;
		started = false;

		// Snaps the camera to the target because the squared alpha may never reach exactly 1.
		to.SetCameraPosition();
	}

	public void OnCameraMovedExternally()
	{
		started = false;
	}

	// Update is called once per frame
	void Update () {
		if(started)
		{
			// Alpha is a interpolation variation between 0 and 1, updated every frame
			var alpha = Mathf.InverseLerp(startPosition.x, moveTo.target.position.x, transform.position.x);

			// Squaring increases acceleration, since we wish to interpolate using the parent's original(?) movement
			alpha *= alpha;

			Camera.main.transform.position = Vector3.Lerp(cameraStartPosition, to.transform.position, alpha);
		}
	}
}
