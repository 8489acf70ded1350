/*
 * Keeps a hidden follower at home until three conditions hold. The player Character must be within
 * leaveHomeThreshold of home, home must be visible from the main camera past "Hill" colliders, and
 * the character must have a route to home. It then shows the sprite and any lantern and enables
 * FollowCharacter. All three conditions are rechecked at Start, when shaping finishes, and when
 * the camera's MoveTo finishes. The first Update refreshes reachability and a timer polls the
 * distance. After leaving, the polling and both listeners are removed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class WantsToLeaveHome : MonoBehaviour 
{
    public Transform home;
	public float leaveHomeThreshold = 30f;
	public float checkHomeDistanceInterval = 0.33f;

	/// <summary>
	/// Measures the character's distance to home, not this object's.
	/// </summary>
	public bool characterCloseToHome = false;
	public bool homeVisible = false;
	public bool characterReachable = false;
    
	private bool disabledFollow = false;
	/// <summary>
	/// When home sits on a spline, routes are searched to it; otherwise to home's screen point.
	/// </summary>
	private StayOnSpline homeStayonSpline;
    private GameController controller;
    private Transform characterTransform;
    private RouteFinder characterRouteFinder;
    private FollowCharacter follow;
    private Ray toHome;
    private float leaveHomeThresholdSquared;
    private Coroutine checkDistanceRoutine;

	private bool firstFrame = true;
    
    void Start () 
    {
		homeStayonSpline = home.GetComponent<StayOnSpline>();
        follow = GetComponent<FollowCharacter>();

        Character character = GameObject.FindObjectOfType<Character>();
        characterTransform = character.transform;
        characterRouteFinder = character.GetComponent<RouteFinder>();

        controller = GameObject.FindObjectOfType<GameController>();
        controller.shapingDone.AddListener(CheckStatus);

		// Visibility depends on the camera's position, so a finished camera move triggers a
		// recheck.
		Camera.main.GetComponent<MoveTo>().finishEvent.AddListener(CheckStatus);

        // Cached square, so later edits to leaveHomeThreshold are ignored.
        leaveHomeThresholdSquared = leaveHomeThreshold * leaveHomeThreshold;
        
        checkDistanceRoutine = StartCoroutine(CheckDistanceFromHomeRoutine());

		CheckStatus();
    }
    
	// HACK: Decision where to go has to be delayed.
	//       Otherwise the mushroom might think, the path is ok when the other
	//       spline segment hasn't been parsed.
	void Update()
	{
		if (firstFrame)
		{
			firstFrame = false;
			
			// This only refreshes characterReachable; the timer's next LeaveHome call acts on it.
			CheckCharacterReachable();
		}
	}

    void LeaveHome()
    {
        if (homeVisible && characterReachable && characterCloseToHome)
        {
            GetComponent<SpriteRenderer>().enabled = true;
			var carrier = GetComponent<LanternCarrier>();
			if (carrier != null && carrier.lantern != null)
				carrier.lantern.SetActive(true);
            follow.enabled = true;

            // After leaving, no more checks run and the follower stays out.
            StopCoroutine(checkDistanceRoutine);
            controller.shapingDone.RemoveListener(CheckStatus);
			Camera.main.GetComponent<MoveTo>().finishEvent.RemoveListener(CheckStatus);
        }
    }
    
    void CheckStatus()
    {
        CheckHomeVisibility();
        CheckCharacterReachable();
        CalculateDistanceFromHome();
        
        LeaveHome();
    }

    void CheckHomeVisibility()
    {
        string[] mask = { "Hill" };
        int hillMask = LayerMask.GetMask(mask);

        Vector3 toHome = home.position - Camera.main.transform.position;
        Ray ray = new Ray(Camera.main.transform.position, toHome.normalized);
        RaycastHit hit;
        homeVisible = !Physics.Raycast(ray, out hit, toHome.magnitude, hillMask);
    }

    void CalculateDistanceFromHome()
    {
        Vector3 toHome = home.position - characterTransform.position;
        characterCloseToHome = toHome.sqrMagnitude < leaveHomeThresholdSquared;
    }

	void CheckCharacterReachable()
	{
		if (homeStayonSpline != null && homeStayonSpline.Spline != null)
		{
			// Searches a route from the character to the spline position of home.
			characterReachable = characterRouteFinder.SearchRoute(homeStayonSpline);
		}
		else
		{
			characterReachable = characterRouteFinder.SearchRoute(Camera.main.WorldToScreenPoint(home.position));
		}
	}

    IEnumerator CheckDistanceFromHomeRoutine()
    {
        while (enabled)
        {
            CalculateDistanceFromHome();
            LeaveHome();
            yield return new WaitForSeconds(checkHomeDistanceInterval);
        }
    }
}
