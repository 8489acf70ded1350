using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.Events;

using UnityDebugger;

/// <summary>
/// Selects and drags terrain objects using an input manager.
/// In Awake, it subscribes to events.
/// </summary>
public class SplineSelector : SingletonBehavior<SplineSelector>
{
	/// <summary>
	/// The thresholds scriptable object.
	/// </summary>
	public Platform.PlatformThresholds thresholds;

	/// <summary>
	/// States how an IntersectorSpline should be chosen
	/// to drag.
	/// </summary>
	public enum IntersectorType
	{
		Auto, SplineIntersector, RoadIntersector, Intersector
	}

	/// <summary>
	/// The character's movement on a spline
	/// </summary>
	private MoveOnSpline characterMovement;

	#region Drag Management
	/// <summary>
	/// Max touches supported
	/// </summary>
	private const int MAX_TOUCHES = 5;

	/// <summary>
	/// Data associated to a touch
	/// </summary>
	private class TouchData
	{
		public Terraform terraform;
		public bool useable;
		public bool dragging;

		public override string ToString()
		{
			return string.Format("[TouchData | usable:{0}, dragging:{1}, terraform:{2}]", useable, dragging, terraform);
		}
	}

	/// <summary>
	/// Whether to snap the terraform right after starting dragging it.
	/// </summary>
	private static bool snapOnStartDrag = false;

	/// <summary>
	/// The intersector filter.
	/// </summary>
	private Intersector.Filter intersectorFilter;

	/// <summary>
	/// Selectable when the respective touch is within this distance
	/// [% of screen height]. Must be between [0, 1].
	/// </summary>
	[Tooltip("Splines found around touch with this maximum distance can potentially be dragged [% of screen height]")]
	public float maxDistanceFactor = 0.3f;

	/// <summary>
	/// Maximum distance a spline can be
	/// dragged from when the touch is above it.
	/// % of screen height
	/// Used when the spline's Intersector.maxDistanceFactorAboveSpline is negative
	/// </summary>
	[Tooltip("Maximum distance a spline can be dragged from when the touch is above it [% of screen height]")]
	public float maxDistanceFactorAboveSpline = 0.1f;

	/// <summary>
	/// Maximum horizontal distance a touch can have from the spline's left-most
	/// and right-most point when touching a spline.
	/// </summary>
	[Tooltip("Maximum horizontal distance from the spline's min/max point [% of screen height]")]
	public float maxDistanceFactorLimit = 0.05f;

	/// <summary>
	/// The type of intersector to use for dragging.
	/// </summary>
	public IntersectorType dragIntersectorType
		= IntersectorType.SplineIntersector;

	/// <summary>
	/// Whether to use the intersector's drag position visibility
	/// </summary>
	public bool useDragPositionVisibility = true;

	/// <summary>
	/// Touches being used for dragging.
	/// id -> terraform being dragged.
	/// </summary>
	private Dictionary<int, TouchData> touches
		= new Dictionary<int, TouchData>(MAX_TOUCHES);

	/// <summary>
	/// Gets the number drags ever performed in a level
	/// </summary>
	/// <value>The number of drags.</value>
	public int NumDrags { get; private set; }

	#endregion

	#region Initialization

	/// <summary>
	/// Subscribe to MainCamera resolution changes
	/// </summary>
	void Awake()
	{
		MainCamera.Behaviour.onResolutionChange += ResolutionChanged;
	}

	void Start()
	{
		// Subscribe to pause
		GameController.Instance.pauseChanged.AddListener(OnPause);

		//... to character change
		GameController.Instance.characterChanged.AddListener(OnCharacterChanged);
		GameObject character = GameObject.FindWithTag("Character");
		// This stays null when no object is tagged Character, and IsBlockedByCharacter then always
		// returns false.
		characterMovement 
			= (character == null) ? null : character.GetComponent<MoveOnSpline>();

		// This runs after characterMovement is looked up, so a filter created here gets the
		// character's tag.
		ResolutionChanged(Screen.width, Screen.height);
		SubscribePointers(true);

		// Reset number of drags
		this.NumDrags = 0;

	} //Start

	void OnPause(bool pause)
	{
		if (pause)
		{
			// Drags are released before unsubscribing, since the pointer-up events that would end
			// them are not received while paused.
			ReleaseAllDrags();
		}

		SubscribePointers(!pause);
	}

	/// <summary>
	/// Subscribes the input manager.
	/// </summary>
	private void SubscribePointers(bool subscribe)
	{
		if (subscribe)
		{
			InputManager.Instance.OnPointerDown += OnPointerDown;
			InputManager.Instance.OnPointer += OnPointer;
			InputManager.Instance.OnPointerUp += OnPointerUp;
		}
		else
		{
			InputManager.Instance.OnPointerDown -= OnPointerDown;
			InputManager.Instance.OnPointer -= OnPointer;
			InputManager.Instance.OnPointerUp -= OnPointerUp;
		}
	}

	private void ResolutionChanged(int width, int height)
	{
		// Cancel all drags (would've become unusable anyway)
		ReleaseAllDrags();

		// Create intersector filter
		float dist = maxDistanceFactor * height;
		// The filter is built once, and the character tag is read only then. Later calls change
		// only the distance: 0.3 of a 1080 px height gives 324 px.
		if (intersectorFilter == null)
		{
			string tag
				= (characterMovement == null) ? string.Empty : characterMovement.tag;

			intersectorFilter = new Intersector.Filter(dist, tag, true, useDragPositionVisibility, Vector2.one);
		}
		else
		{
			intersectorFilter.maxScreenDistance = dist;
		}
	}

	#endregion

	public void ReleaseAllDrags()
	{
		while (touches.Count > 0)
		{
			// EndDragging removes its entry and null entries are removed here, so each pass
			// shrinks the dictionary and the loop ends.
			var touch = touches.First();
			if (touch.Value != null)
			{
				PointerData pointerData = InputManager.Instance.GetPointerData(touch.Key);
				EndDragging(pointerData.position, touch.Key);
			}
			else
			{
				touches.Remove(touch.Key);
			}
		}
	}

	#region Pointer Event Handling

	private void OnPointerUp(PointerData pointerData)
	{
		TouchData touch = GetTouch(pointerData.id);
		if (touch != null)
		{
			EndDragging(pointerData.position, pointerData.id);
		}
	}

	private void OnPointerDown(PointerData pointerData)
	{
		// Touches beyond MAX_TOUCHES, or made while terraforming is disallowed, are never tracked,
		// so every later event for that pointer is ignored.
		if (this.CanAddDrag)
		{
			touches[pointerData.id] = new TouchData() {
				useable = !GameController.Instance.CanDrag(pointerData.position)
			};
		}
	}

	private void OnPointer(PointerData pointerData)
	{
		TouchData touch = GetTouch(pointerData.id);
		if (touch == null || !touch.useable)
		{
			return;
		}

		float showOutlineTime = pointerData.startTime + thresholds.input[pointerData.id].showOutlineDelay;

		// Perform drag
		if (touch.dragging)
		{
			this.Drag(pointerData.position, pointerData.delta, pointerData.id);
		}
		else
		{
			// Has requirements to begin dragging?
			bool passDist = pointerData.dragVector.sqrMagnitude > thresholds.input.GetDragThresholdSqr(pointerData.id);
			// Unscaled time lets the outline delay keep counting when the time scale changes.
			bool passTime = Time.unscaledTime > showOutlineTime;
			
			// Get joints (and corresponding Terraform) to drag

			if (touch.terraform == null) //... but only if there's no terraform being dragged by this pointer
			{
				if (passDist || passTime)
				{
					// Get candidates from closest to farthest
					SortedList<float, ISplinePosition> candidates;
					// Candidates are searched around where the touch started, not where the finger
					// is now.
					this.FindDragCandidates(pointerData.startPosition, out candidates);

					// Find terraform with closest intersect that's closest to the touch start position
					Spline spline; float parameter;
					foreach (var candidate in candidates)
					{
						spline = candidate.Value.Spline; parameter = candidate.Value.Parameter;

						// Check if it has an enabled terraform
						var terraform = spline.GetComponent<Terraform>();
						terraform = (terraform == null) ? null : terraform.GetMasterTerraform();
						if (terraform == null || !terraform.enabled)
						{
							continue;
						}

						// Check terraform dragging blockers
						if (!terraform.CanDrag())
						{
							// A candidate whose terraform refuses dragging ends the whole search,
							// so farther candidates are never tried.
							break; //Can't drag any other spline
						}

						// Relative screen distance between touch and spline position
						Vector2 touchToSpline = pointerData.startPosition - (Vector2)Camera.main.WorldToScreenPoint(candidate.Value.Position);
						touchToSpline /= Screen.height;

						// Check if there's hit box at the current intersection location
						Intersector intersector = spline.GetComponent<Intersector>();
						float maxDistAboveSpline = (intersector != null && intersector.maxDistanceFactorAboveSpline >= 0f)
							? intersector.maxDistanceFactorAboveSpline : maxDistanceFactorAboveSpline;
						// Screen y grows upward, so a positive y means the touch started above the
						// spline point. For example, 108 px above on a 1080 px screen gives 0.1,
						// which still passes the default limit, but 109 px does not.
						if (touchToSpline.y > maxDistAboveSpline)
						{
							continue;
						}

						// Check if it's an intersector and intersection is close enough from min/max horizontal amount
						if (intersector != null && (parameter <= intersector.limits[0] + 0.001f || parameter >= intersector.limits[1] - 0.001f))
						{
							// Check if touch is too close from being on terrain limit
							if (Math.Abs(touchToSpline.x) > maxDistanceFactorLimit)
							{
								continue;
							}
						}

						if (IsDragged(terraform)) //Spline (or terraform) is blocked? (being dragged by other finger)
						{
							// Another finger already holds this terraform. The touch keeps no
							// terraform and becomes unusable, so OnPointer ignores it until the
							// pointer is lifted.
							touch.useable = false;
						}
						else
						{
							touch.terraform = terraform;

							// Check if character is blocking us
							touch.useable = !IsBlockedByCharacter(spline, true);
						}

						break; //Already got one candidate terraform for this touch
					} //foreach	
				} //if pass
			}
		
			// Check to show future drag
			if (touch.terraform != null)
			{
				// Passing the distance threshold starts a drag, and it wins over time. Passing
				// only the time threshold just selects the terraform.
				if (!touch.useable)
				{
					// Didn't pass any hit box below the current intersect...
					// Tell terraform to cancel dragging and keep original position
					touch.terraform.CancelDrag();
				}
				else if (passDist)
				{
					// Can showOutline - start dragging
					this.StartDragging(touch.terraform, pointerData);
				}
				else if (passTime)
				{
					touch.terraform.Select();
				}
			}
		}
	} //OnPointer

	private void FindDragCandidates(Vector2 screenPoint, out SortedList<float, ISplinePosition> candidates)
	{
		switch (this.dragIntersectorType)
		{
			case IntersectorType.Auto:
			default:
				// Auto and any unlisted value use the intersector on the character's current
				// spline. Without one, they fall back to the general Intersector search.
				Intersector intersector =
					(characterMovement == null) ? null : characterMovement.Spline.GetComponent<Intersector>();
				
				// No intersector - try splines
				if (intersector == null)
				{
					goto case IntersectorType.Intersector;
				}	

				candidates = intersector.OrderByClosestTo(screenPoint, intersectorFilter);
				break;

			case IntersectorType.SplineIntersector:
				candidates = SplineIntersector.OrderByClosest(screenPoint, intersectorFilter);
				break;
			
			case IntersectorType.RoadIntersector:
				candidates = RoadIntersector.OrderByClosest(screenPoint, intersectorFilter);
				break;
		
			case IntersectorType.Intersector:
				candidates = Intersector.OrderByClosest(screenPoint, null, intersectorFilter);
				break;
		}
	}

	/// <summary>
	/// Determines whether this character is blocking on the specified spline.
	/// When checking with checkOnlyNewIfSwitching == true and spline is the character's spline
	/// and is switching to a different spline at this very moment,
	/// only the new spline being switched to will be checked for blocking
	/// </summary>
	/// <returns><c>true</c> if this character is blocking on the specified spline; otherwise, <c>false</c>.</returns>
	/// <param name="spline">Spline.</param>
	/// <param name="checkOnlyNewIfSwitching">If set to <c>true</c> check only switching to.</param>
	public bool IsBlockedByCharacter(Spline spline, bool checkOnlyNewIfSwitching=false)
	{
		return (characterMovement != null) && characterMovement.IsBlocking(spline, checkOnlyNewIfSwitching);
	}
	#endregion

	#region Dragging, Media and States

	public bool CanAddDrag
	{
		get
		{
			return GameController.Instance.AllowTerraforming && 
				(touches.Count < MAX_TOUCHES);
		}
	}

	public bool IsDragged(Terraform terraform)
	{
		foreach (TouchData touch in touches.Values)
		{
			// Only usable touches count here, unlike isBeingDragged, which counts any touch
			// holding a terraform and compares game objects.
			if (touch.useable && touch.terraform == terraform)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsPointerIdDragging(int pointerId)
	{
		TouchData touch = GetTouch(pointerId);
		return (touch != null && touch.terraform != null && touch.dragging);
	}

	public void StartDragging(Terraform terraform, PointerData pointerData)
	{
		TouchData touch = GetTouch(pointerData.id);
		// Ignoring a touch that is already dragging keeps NumDrags at one per drag.
		if (touch == null || touch.dragging)
		{
			return;
		}

		touch.terraform = terraform;
		touch.dragging = true;
		
		NumDrags++;
		SingletonBehavior<LevelStats>.Instance.DraggedHill(terraform);

		// Snap, then drag
		if (snapOnStartDrag)
		{
			// This starts at the touch's start point, then applies the whole drag vector at once
			// so the terraform catches up to the finger.
			terraform.StartDragging(pointerData.startPosition, pointerData.id);
			this.Drag(pointerData.position, pointerData.dragVector, pointerData.id);
		}
		else
		{
			terraform.StartDragging(pointerData.position, pointerData.id);
		}
	}

	public bool Drag(Vector2 position, Vector2 positionDelta, int pointerId)
	{
		Terraform terraform = GetTerraform(pointerId);
		if (terraform == null)
		{
			return false;
		}

		terraform.Drag(position, positionDelta, pointerId);
		return true;
	}

	public bool EndDragging(Vector2 position, int pointerId)
	{
		TouchData touch = GetTouch(pointerId);
		// The entry is removed before the terraform is notified. This returns true only if a drag
		// had started; a touch that was only selected is deselected and returns false.
		this.touches.Remove(pointerId);
		if (touch.terraform == null)
		{
			return false;
		}

		if (touch.dragging)
		{
			touch.terraform.EndDragging(position, pointerId);
		}
		else
		{
			touch.terraform.Deselect();
		}

		touch.terraform = null;
		return touch.dragging;
	}

	#region Pointer management

	/// <summary>
	/// Gets the first terraform.
	/// </summary>
	public Terraform GetFirstTerraform()
	{
		if (touches.Count < 1)
		{
			return null;
		}
		
		// The first entry follows dictionary enumeration order, which is not necessarily the
		// earliest touch.
		TouchData touch = touches.First().Value;
		return (touch == null) ? null : touch.terraform;
	}


	private TouchData GetTouch(int pointerId)
	{
		TouchData touch;
		return touches.TryGetValue(pointerId, out touch) ? touch : null;
	}

	public int GetFirstPointerID()
	{
		if (touches.Count < 1)
		{
			// -2 means no touch is tracked.
			return -2;
		}
		return touches.First().Key;
	}

	public Terraform GetTerraform(int pointerId)
	{
		TouchData touch = GetTouch(pointerId);
		return (touch == null) ? null : touch.terraform;
	}


	#endregion

	#endregion

	/// <summary>
	/// Checks if is being dragged.
	/// </summary>
	/// <returns><c>true</c> if is being dragged; otherwise, <c>false</c>.</returns>
	/// <param name="spline">Spline.</param>
	public bool isBeingDragged(Spline spline)
	{
		foreach (TouchData touch in touches.Values)
		{
			if (touch.terraform != null &&
				touch.terraform.gameObject == spline.gameObject)
			{
				return true;
			}
		}
		return false;
	}

	private void OnCharacterChanged()
	{
		characterMovement = GameObject.FindWithTag("Character").GetComponent<MoveOnSpline>();
	}

} //SplineSelector
