using UnityEngine;
using Platform;

[RequireComponent(typeof(PushToScreen))]
public class BoatController : MonoBehaviour
{

	[SerializeField]
	private HorizontalLine lakeLine;
	public HorizontalLine LakeLine
	{
		get
		{
			return lakeLine;
		}
		set
		{
			lakeLine = value;
			// centre the boat around the lake line
			Vector3 lakePosition = (value.Left + value.Right) / 2;

			// set the size of the Horizontal Axis Anchor joint

			float width = Mathf.Abs(value.Right.x - value.Left.x);

			// set the y position of the boat and horizontal anchor to the middle of the lake line
			transform.PositionY(lakePosition.y);

			horizontalJoint.connectedAnchor = lakePosition;
		
			SoftJointLimit limit = horizontalJoint.linearLimit;
			limit.limit = width/2;
			horizontalJoint.linearLimit = limit;
		}
	}

	// the boat is made up of children, which act like a hinge joint for the boat

	// ideally it would be good if you could create the boat joins procedurally, wiriting the code to produce the gameobjects and attach the hinge joints. That way you could duplicate the joints at will and build the boat hierarchy in the structure you need.

	// public variables for the boat manually constructed in the editor


	private Rigidbody body;

	// out joints 
	private ConfigurableJoint horizontalJoint;
	private ConfigurableJoint rotationJoint;

	// then there's the weight joint
	private Rigidbody weight;
	private FixedJoint weightJoint;

	// keep track of the main spline intersector
	private Spline mainSpline;
	private DraggableEvents draggable;
	private PushToScreen pushToScreen;
	private MoveOnSpline characterMovement;

	private MoveTo cameraMoveTo;	

	// these keep track of the boat transition state
	private bool dragged;
	private bool characterOnBoard;
	private bool outOfWater;

	public float outOfWaterMass = 2f;
	public float pushToCameraForce = 2f;

	// store settings that change while in-water vs out of the water

	private float originalWeightMass;
	private float originalHorizontalSpring;
	

	private float originalBoatDrag;
	private float originalBoatMass;
	private float originalDriveForce;
	private float originalMaxVelocity;

	private ConfigurableJoint rotationJointTemplate;

	// -----------------------------------

	// PLAN FOR TRANSITION

	// there are two states, boat is in the water, and boat is not in the water

	// in the water, the boat is anchored by a spring joint
	// the character can move in and out of the boat


	// out of the water, the character cannot move in and out of the boat


	void Start()
	{
		// the root node is the boat body
		body = GetComponent<Rigidbody>();

		// the boat uses physics joints between objects for the physical constraints

		// this first joint is a rotation joint between the boat and a middle object
		rotationJoint = GetComponent<ConfigurableJoint>();

		// create horizontal joint, which anchors the boat to the lake line and has the effect of a spring joint
		CreateHorizontalAxis();

		// Requires a child named "Weight" with a Rigidbody and a FixedJoint.
		weight = transform.Find("Weight").GetComponent<Rigidbody>();
		weightJoint = weight.GetComponent<FixedJoint>();

		originalWeightMass = weight.mass;
		// The weight has no mass until the character is on board.
		weight.mass = 0;

		// detect when the character moves in and out of the boat
		SplineEvents[] intersectors = GetComponentsInChildren<SplineEvents>();
		// The last non-transitional intersector found becomes the spline that counts as being on
		// board.
		foreach (SplineEvents intersector in intersectors)
		{
			if (!intersector.GetComponent<SplineIntersector>().transitional)
			{
				mainSpline = intersector.GetComponent<Spline>();
			}
		}

		draggable = GetComponent<DraggableEvents>();

		pushToScreen = GetComponent<PushToScreen>();

		characterMovement = GameObject.FindGameObjectWithTag("Character").GetComponent<MoveOnSpline>();

		cameraMoveTo = Camera.main.GetComponent<MoveTo>();

		// setup a copy of the rotation joint
		GameObject holder = new GameObject("Joint Template Holder");
		holder.transform.SetParent(transform);
		rotationJointTemplate = holder.AddComponent<ConfigurableJoint>();
		holder.SetActive(false);

		// Assigning the field through the property applies the lake line to the horizontal joint,
		// which has to exist already.
		if (lakeLine != null)
		{
			LakeLine = lakeLine;
		}

		// Anchoring at startup ignores the screen offset, so the boat settles onto the lake line
		// itself.
		keepOnScreen = false;
		Anchored = true;
		keepOnScreen = true;
	}

	void FixedUpdate()
	{
		if (outOfWater)
		{
			return;
		}

		Vector3 velocity = body.velocity;
		float speed = velocity.sqrMagnitude;

		// This compares squared speed, so the cutoff is about 0.05 units per second.
		bool moving = speed > 0.0025000002f;

		bool onBoard = characterMovement.Spline.gameObject == mainSpline.gameObject;

		// update weight when on the board
		if (onBoard)
		{
			// The character's spline parameter, 0 to 1, becomes an x offset of -0.5 to 0.5 across
			// the boat.
			UpdateWeight(characterMovement.Parameter-0.5f);
			weight.mass = originalWeightMass;
		}
		// if off board, set weight to zero
		else if (characterOnBoard)
		{
			weight.mass = 0f;
		}
		characterOnBoard = onBoard;
			
		// update the joint
		if (draggable.IsDragged)
		{
			// stop character movement
			if (!dragged)
			{
				characterMovement.stop();

				Anchored = false;
			}
		}

		// only re-anchor when the player has stopped moving it.
		else if ( !moving && !Anchored && !draggable.IsDragged && !cameraMoveTo.isMoving)
		{
			Anchored = true;
		}

		dragged = draggable.IsDragged;
	}

	/* by decreasing the target position to ray distance the boat moves towards the ray, the position spring factor determines the speed of this movement */
	public bool Anchored
	{
		get
		{
			// The spring strength of the x drive is the anchored flag: any positive spring counts
			// as anchored.
			return horizontalJoint.xDrive.positionSpring > 0;
		}
		set
		{
			// Setting the same value does nothing, so targetPosition is not recalculated while the
			// boat is already anchored.
			if (Anchored == value)
			{
				return;
			}

			// PushToScreen runs only while the boat is unanchored.
			pushToScreen.enabled = !value;

			float spring;
			if (value)
			{
				Vector3 target = horizontalJoint.targetPosition;
				Vector3 boatAnchor = horizontalJoint.transform.position;
				// setting a target towards the centre of the screen
				// if we want to move back to the line lake both on and off camera, then
				// disable keep on screen while anchoring to the lake
				if (keepOnScreen)
				{
					Vector3 dist = Camera.main.DistanceFromScreen(boatAnchor, pushToScreen.offset);
					boatAnchor.x -= dist.x;
				}
				// Drives the boat from its current position, shifted by any off-screen distance,
				// toward the lake anchor.
				target.x = horizontalJoint.connectedAnchor.x - boatAnchor.x;
				horizontalJoint.targetPosition = target;

				spring = originalHorizontalSpring;
			}
			else
			{
				spring = 0;
			}
			UpdateAnchorSpring(spring);

		}		
	}
	

	private void UpdateWeight(float xPos)
	{
		Vector3 localPosition = Vector3.zero;
		localPosition.x = xPos;

		// The body is detached while the weight is moved and then attached again, so the joint
		// uses the new offset.
		weightJoint.connectedBody = null;
		weightJoint.transform.localPosition = localPosition;
		weightJoint.connectedBody = body;

	}

	private void UpdateAnchorSpring(float spring)
	{
		JointDrive drive = horizontalJoint.xDrive;
		drive.positionSpring = spring;
		horizontalJoint.xDrive = drive;
	}

	private void CreateHorizontalAxis()
	{
		// create a new gameObject to act as an anchor for the rotation joint
		GameObject axis = new GameObject("Horizontal Axis");
		axis.transform.SetParent(transform, false);
		// AddComponent on a ConfigurableJoint also adds the Rigidbody that the next lines
		// configure.
		horizontalJoint = axis.AddComponent<ConfigurableJoint>();
		ConfigureJoint(horizontalJoint);

		Rigidbody rb = axis.GetComponent<Rigidbody>();
		rb.useGravity = false;
		rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;

		rotationJoint.connectedBody = horizontalJoint.GetComponent<Rigidbody>();

		// Keeps the default spring of 100 for later re-anchoring, then starts the boat unanchored.
		originalHorizontalSpring = horizontalJoint.xDrive.positionSpring;
		UpdateAnchorSpring(0);
	}

	private void ConfigureJoint(ConfigurableJoint joint)
	{
		joint.autoConfigureConnectedAnchor = false;
		
		// restrict motion in all other axes, except on the X axis
		joint.xMotion = ConfigurableJointMotion.Limited;
		joint.zMotion = joint.yMotion = ConfigurableJointMotion.Locked;
		
		// and withd rotation on all axis (freeze rotation)
		joint.angularXMotion = joint.angularYMotion = joint.angularZMotion = ConfigurableJointMotion.Locked;

		// add a spring join drive on the X axis
		JointDrive drive = joint.xDrive;
		drive.positionSpring = 100;
		joint.xDrive = drive;
	}

	private bool keepOnScreen;

	/// <summary>
	/// Destroying the horizontal joint frees the boat from the lake line. Anchored reads that
	/// joint, so FixedUpdate has to stay skipped until EnterWater rebuilds it.
	/// </summary>
	public void LeaveWater()
	{
		draggable.EndDrag ();

		outOfWater = true;

		originalBoatMass = body.mass;
		body.mass = outOfWaterMass;

		originalBoatDrag = body.drag;
		body.drag = 0;

		body.useGravity = true;
		// An impulse toward negative z, which is toward a camera looking along +z.
		body.AddForce(Vector3.back * pushToCameraForce, ForceMode.Impulse);

		Destroy(horizontalJoint.gameObject);

		// remove velocity cap
		LimitVelocity limit = GetComponent<LimitVelocity>();
		if (limit != null)
		{
			originalMaxVelocity = limit.maxVelocity;
			// Caps only horizontal speed so the boat can still fall.
			limit.horizontalOnly = true;
			limit.maxVelocity = 5f;
		}

		// disable push to camera
		PushToScreen pts = GetComponent<PushToScreen>();
		if (pts != null)
		{
			pts.enabled = false;
		}

		Collider collider = gameObject.GetComponent<Collider>();
		if (collider != null)
		{
			collider.enabled = false;
		}
	}

	/// <summary>
	/// Restores values saved by LeaveWater, so it has to come after a LeaveWater call.
	/// </summary>
	public void EnterWater()
	{
		outOfWater = false;

		body.mass = originalBoatMass;
		body.drag = originalBoatDrag;
		body.useGravity = false;
		transform.rotation = Quaternion.identity;

		// recreate horizontal anchor and apply the lake line to it again
		CreateHorizontalAxis();
		if (lakeLine != null)
		{
			LakeLine = lakeLine;
		}

		Collider collider = gameObject.GetComponent<Collider>();
		if (collider != null)
		{
			collider.enabled = true;
		}

		// restore maxvelocity
		LimitVelocity limit = GetComponent<LimitVelocity>();
		if (limit != null)
		{
			limit.horizontalOnly = false;
			limit.maxVelocity = originalMaxVelocity;
		}

		// restore push to camera 
		PushToScreen pts = GetComponent<PushToScreen>();
		if (pts != null)
		{
			pts.enabled = true;
		}
	}
}
