/*
 * Lets a pointer drag the nearest formable node of a spline by the pointer delta, clamped to a
 * maximum distance, and plays a decaying sinc bounce back to the vertical limit when the drag
 * overshoots it. startTerraforming picks the node and registers it under the pointer id in
 * pickedNodes and toTerraform. terraform then moves it on each drag step and tracks limit
 * crossings in shared flags, and endTerraforming either starts the bounce coroutine or clears the
 * pointer's entries. While a bounce runs, terraform and endTerraforming return early, and
 * endBouncing decides afterwards whether to end the drag. Outline fading, selection highlighting
 * and a pool of intersection circles are driven from the same flow.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityDebug = UnityDebugger.Debugger;

public class TerraformPoint : Terraform {
	public float maxDragDistance = 1f;
	/// <summary>
	/// Pixel distance the pointer may travel past the point where the node hit its vertical limit
	/// before the bounce starts, given for a 1024-pixel-wide screen and scaled by the camera width
	/// in terraform.
	/// </summary>
	public float snapOverlfow = 40f;
	/// <summary>
	/// Number of times the sinc curve in snapAndBounce crosses zero during bounceDuration;
	/// endTerraforming skips the bounce on release when this is zero or less.
	/// </summary>
	public int bounces = 4;
	public float bounceDuration = .5f;
	[Tooltip("wheter or not to draw intersections with Splines in its parent, children or that have the same parent. e.g. Roads don't do that")]
	public bool drawIntersectionsWithRelatives = true;
	public bool drawIntersections;
	public GameObject intersectionPrefab;
	/// <summary>
	/// Pool of CIRCLE_COUNT circles created once in Start and afterwards only repositioned and
	/// toggled.
	/// </summary>
	GameObject[] intersectionCircles;

	static int CIRCLE_COUNT = 5;

	/// <summary>
	/// Per pointer id, the nodes moved by that pointer; here it holds just the picked node, but
	/// terraform and the bounce loop iterate the whole list.
	/// </summary>
	protected Dictionary<int, List<FormableNode>> toTerraform;
	protected Dictionary<int, FormableNode> pickedNodes;
	protected Vector3 limitNodePos = Vector3.zero, limitPointerPos = Vector3.zero;
	/// <summary>
	/// Pointer of the drag in progress, read by the vertical limit queries.
	/// </summary>
	protected int currentPointerId;
	protected Coroutine bounceRoutine;
	/// <summary>
	/// overLimit is shared by all dragged nodes, so the first node crossing its vertical limit sets
	/// it for the whole drag.
	/// </summary>
	protected bool overLimit = false, bouncedAtLimit = false; // for doing only one bounce
	float bounceAmplifier = 1;
	private Vector3 fNPositionWhileOverLimit;

	Renderer outlineRenderer;
	Material[] materials;
	OutlineParameters outlineParameters;
	OutlineRoutineStats outlineRoutine;
	SplineMeshHill[] splineMeshHills;
	Vector4[] initialOutlineSTs;

	Shader outlineShader;

	private struct OutlineRoutineStats {
		public bool running;
		public float startTime;
		public float startAlpha;
		public float targetAlpha;
	}

	bool outlineShown;

	/// <summary>
	/// Cached square of maxDragDistance so CalculateNewPosition can compare squared magnitudes;
	/// refreshed in Start and OnValidate.
	/// </summary>
	float sqrMaxDragDistance;

	ShowLockedOverlayInChildren showKidsLockedOverlay;

	/// <summary>
	/// Compares against the picked node of every pointer, not only currentPointerId.
	/// </summary>
	public override bool IsPicked (FormableNode node) {
		foreach (var pickedNode in pickedNodes.Values) {
			if (pickedNode == node)
				return true;
		}
		return false;
	}

	protected override void Start () {
		base.Start();
		// Subscribes to GameController's outline events, which Select and Deselect raise through
		// AnnounceShowOutlines and AnnounceHideOutlines.
		SingletonBehavior<GameController>.Instance.showOutlines.AddListener(ShowOutline);
		SingletonBehavior<GameController>.Instance.hideOutlines.AddListener(HideOutline);
		toTerraform = new Dictionary<int, List<FormableNode>>();
		pickedNodes = new Dictionary<int, FormableNode>();

		outlineParameters = SingletonBehavior<GameController>.Instance.GetComponent<OutlineParameters>();
		outlineRoutine = new OutlineRoutineStats();
		outlineRoutine.running = false;
		int splineMeshComponents = 1; // for evening out you have start, end and middle parts that all have splinemehes and need to be faded, roads for instance only have a middle thou
		Transform leftEnd = transform.Find ("Left End");
		SplineMeshHill leftSMH = (leftEnd != null) ? leftEnd.GetComponent<SplineMeshHill>() : null;
		Transform rightEnd = transform.Find ("Right End");
		SplineMeshHill rightSMH = (rightEnd != null) ? rightEnd.GetComponent<SplineMeshHill>() : null;

		if (leftSMH != null) splineMeshComponents++;
		if (rightSMH != null) splineMeshComponents++;
		// Index 0 holds this object's own SplineMeshHill, which may be null; the other methods
		// check only that slot before looping. With both ends present, left goes to 1 and right to
		// 2; with one end, it goes to 1.
		splineMeshHills = new SplineMeshHill[splineMeshComponents];
		splineMeshHills [0] = GetComponent<SplineMeshHill>();
		if (splineMeshComponents == 2) {
			splineMeshHills [1] = (leftSMH != null) ? leftSMH : rightSMH;
		} else if (splineMeshComponents == 3) {
			splineMeshHills [1] = leftSMH;
			splineMeshHills [2] = rightSMH;
		}
		ResetOutlineColor();

		intersectionCircles = new GameObject[CIRCLE_COUNT];
		// A missing prefab turns drawing off before the pool is filled, so the circle array stays
		// empty and every DrawIntersections call returns early.
		if(intersectionPrefab == null) {
			UnityEngine.Debug.LogWarningFormat("Terraform of {0} wants to draw intersections but has no prefab set. Disabling drawing for now.", this.gameObject.GetPath());
			drawIntersections = false;
		}
		if (drawIntersections) {
			for (int i = 0; i < CIRCLE_COUNT; i++) {
				GameObject circle = Instantiate (intersectionPrefab, Vector3.zero, Quaternion.identity);
				circle.SetActive (false);
				intersectionCircles [i] = circle;
			}
		}
		sqrMaxDragDistance = maxDragDistance*maxDragDistance;
		showKidsLockedOverlay = GetComponent<ShowLockedOverlayInChildren>();

	}

	protected override void startTerraforming (Vector2 pointerPosition, int pointerId) {
		overLimit = false;
		bouncedAtLimit = false;
		// check if the previous bounceRoutine or the whole terraforming with it was stopped (in that case bounceRoutine would not have been nulled)
		if (bouncing) {
			StopCoroutine(bounceRoutine);
			endBouncing(pointerPosition, currentPointerId);
			endTerraforming(pointerPosition, currentPointerId, false);
		}
		currentPointerId = pointerId;
		// find closest node to pointerPosition
		float minDistance = float.PositiveInfinity;
		FormableNode minDistanceNode = null;

		foreach (FormableNode formableNode in formableNodes) {
			if (!formableNode.CompareTag ("Formable Node"))
				continue;
			// Distance is measured in screen pixels between the pointer and each node as projected
			// by the main camera; only nodes tagged Formable Node are candidates.
			float distance = (pointerPosition - (Vector2)Camera.main.WorldToScreenPoint (formableNode.transform.position)).magnitude;
			if (distance < minDistance) {
				minDistance = distance;
				minDistanceNode = formableNode;
			}
		}

		// With no candidate, nothing is registered and the base start is skipped; the warning is
		// logged only when masterTerraform is null.
		if (minDistanceNode == null) {
			if(masterTerraform == null)
				UnityDebug.LogWarning ("couldn't find a node close enough to pointerpos " + pointerPosition);
			return;
		}
		// Dictionary.Add throws if this pointer id is still registered, so endTerraforming must
		// have removed it beforehand.
		pickedNodes.Add (pointerId, minDistanceNode);
		Select();
		List<FormableNode> nodes = new List<FormableNode>();
		nodes.Add (pickedNodes [pointerId]);
		toTerraform.Add (pointerId, nodes);
		base.startTerraforming(pointerPosition, pointerId);
	}

	/// <summary>
	/// Generally affects Formable nodes. In TerraformCurve the secondary nodes are also updated based on the formable nodes positions. It returns wether it successfuly terraformed or not.
	/// </summary>
	/// <param name="mousePosDiff">Mouse position diff.</param>
	protected override bool terraform (Vector3 mousePosDiff, int pointerId, Vector3 pointerPos) {
		// Pointers that never picked a node, e.g. because startTerraforming found none, are
		// ignored and report failure.
		if (!pickedNodes.ContainsKey(pointerId))
		{
			return false;
		}
		Vector3 pos = Vector3.zero;

		List<FormableNode> fNs = toTerraform[pointerId];

		for (int i = 0; i < fNs.Count; i++) {
			FormableNode node = fNs[i];
			// The new position is clamped horizontally here, but it may still exceed the vertical
			// limits; those are only checked below, not enforced.
			pos = node.getPosInsideHorizontalLimits(CalculateNewPosition(node, pointerId, i, mousePosDiff));

			bool nowOverLimit = node.overVerticalLimits (pos);

			// Coming back inside the limits re-arms the bounce: both flags are cleared and a
			// running bounce is cancelled.
			if (overLimit && !nowOverLimit) {
				overLimit = false;
				bouncedAtLimit = false;

				if (bouncing) {
					StopCoroutine(bounceRoutine);
					bouncing = false;
				}
			}
			// On the first step outside, the pointer position is stored as the origin for the snap
			// distance check, and the node's last legal position becomes the rest point of the
			// bounce.
			if (!overLimit && nowOverLimit) {
				overLimit = true;
				limitPointerPos = pointerPos;
				node.lastPosAtLimit = node.getPosInsideVerticalLimits(pos);
			}
			// Before the bounce the node follows the pointer even past the limit; after it the
			// node stays put and only posWhileOverLimit keeps following, which
			// CalculateNewPosition uses as its base while bouncedAtLimit is set.
			if (!bouncedAtLimit) {
				if(overLimit)
					node.posWhileOverLimit = pos;
				node.UpdatePosition(pos);
			} else {
				node.posWhileOverLimit = pos;
			}
		}
		if (bouncing)
			return false;
		// The bounce triggers once the pointer has moved far enough from where the limit was
		// crossed, e.g. with snapOverlfow 40 and a 2048-pixel-wide camera, after more than 80
		// units of pointer distance.
		if (overLimit && !bouncedAtLimit && Vector3.Distance (pointerPos, limitPointerPos) > snapOverlfow*Camera.main.pixelWidth/1024) {
			bounceRoutine = StartCoroutine(snapAndBounce((Vector2)pointerPos, pointerId));
		}
		DrawIntersections (pointerPos, pointerId);
		return true;
	}

	/// <summary>
	/// Terraform ends. Resets properties that store state etc. 
	/// </summary>
	protected override void endTerraforming (Vector2 pointerPos, int pointerId, bool resolveFuzzy) {
		// While bouncing, the drag is not ended here; endBouncing calls this again if the pointer
		// has moved on to another terraform.
		if (bouncing)
			return;
		// reset the drawn intersections
		if (drawIntersections) {
			for (int i = 0; i < CIRCLE_COUNT; i++) {
				intersectionCircles [i].SetActive (false);
			}
		}

		// Releasing over the limit before any bounce plays the bounce first and keeps the
		// pointer's entries alive for the coroutine.
		if (overLimit && !bouncedAtLimit && bounces > 0) {
			bounceRoutine = StartCoroutine(snapAndBounce (pointerPos, pointerId));
		} else {
			base.endTerraforming(pointerPos, pointerId, resolveFuzzy);
			toTerraform.Remove (pointerId);
			pickedNodes.Remove (pointerId);
			limitPointerPos = Vector3.zero;
			// Used as a no-drag marker; unless -2 is itself a registered pointer id,
			// VerticalLimitFactor and VerticalLimitSize then see no nodes.
			currentPointerId = -2;
		}
	}

	/// <summary>
	/// Returns the vertical normalized limit (e.g. for shaping trees).
	/// </summary>
	/// <returns>The heightnormalized.</returns>
	public float VerticalLimitFactor() {
		// Averages the normalized vertical position of the current pointer's nodes; -1 signals
		// that no nodes were found.
		float avg = 0;
		int count = 0;
		List<FormableNode> nodes;
		if(toTerraform.TryGetValue(currentPointerId, out nodes))
		{
			foreach (FormableNode node in nodes)
			{
				avg += node.getNormalizedVerticalPosition ();
				count += 1;
			}
		}
		return count == 0 ? -1 : avg / count;
	}

	public float VerticalLimitSize() {
		// Same averaging over vertical limit sizes, but it returns 0 when there are no nodes.
		float avg = 0;
		int count = 0;
		List<FormableNode> nodes;
		if(toTerraform.TryGetValue(currentPointerId, out nodes))
		{
			foreach (FormableNode node in nodes)
			{
				avg += node.getVerticalLimitSize ();
				count += 1;
			}
		}
		return count == 0 ? 0 : avg / count;
	}

	/// <summary>
	/// Creates the bounce effect when you exceed the bounds with your pointer of moving a formable node.
	/// </summary>
	IEnumerator snapAndBounce (Vector2 pointerPos, int pointerId) {
		Platform.Android.RumbleController.StartRumble(Platform.RumblePattern.Soft, pointerId);
		bouncedAtLimit = true;
		bouncing = true;
		// Each node's offset beyond its last legal position becomes the amplitude of the bounce.
		foreach (FormableNode node in toTerraform[pointerId]) {
			node.lastPosOverLimit = node.transform.position;
			node.toPosOverLimit = node.lastPosOverLimit - node.lastPosAtLimit;
		}
		float passed = 0;
		while (passed < bounceDuration) {
			// Clamping to Epsilon keeps the first frame from dividing zero by zero; sinc then
			// starts near 1, which puts the node at its overshoot position.
			passed = Mathf.Clamp (passed, Mathf.Epsilon, bounceDuration);
			// With bounces 4 and bounceDuration 0.5: at passed 0.0625 the parameter is PI/2 and
			// sinc is about 0.64, and at 0.125 it is PI and sinc is 0. The node therefore passes
			// the limit point every 0.125 seconds with shrinking amplitude.
			float parameter = Mathf.PI*passed*bounces/bounceDuration;
			float sinc = Mathf.Sin (parameter)/(parameter);
			// After the first zero crossing, the remaining swings are scaled by bounceAmplifier.
			if(passed > bounceDuration/bounces) {
				sinc *= bounceAmplifier;
			}
			foreach (FormableNode node in toTerraform[pointerId]) {
				node.UpdatePosition (node.lastPosAtLimit +  sinc * node.toPosOverLimit);
			}
			passed += Time.deltaTime;
			DrawIntersections ((Vector3)pointerPos, pointerId);
			yield return null;
		}
		// Runs only if the loop finishes; a stopped coroutine leaves bouncing set, which
		// startTerraforming checks.
		endBouncing (pointerPos, pointerId);
	}

	void endBouncing(Vector2 pointerPos, int pointerId) {
		bouncing = false;
		// Nodes are placed exactly on their last legal position, since the loop can end before
		// sinc reaches zero.
		foreach (FormableNode node in toTerraform[pointerId]) {
			node.UpdatePosition (node.lastPosAtLimit);
		}
		// if after bouncing the user has already picked another terraform revoke this Terraform
		Terraform currentTerraform = SingletonBehavior<SplineSelector>.Instance.GetTerraform(pointerId);
		// If SplineSelector still assigns this pointer to this terraform, the drag stays open and
		// continues through terraform.
		if (currentTerraform != this) {
			overLimit = false;
			endTerraforming (pointerPos, pointerId, false);
		}
	}

	protected override void OnShapingStarted()
	{
		ShowOutline();
	}

	protected override void OnShapingFinished()
	{
		HideOutline();
	}

	/// <summary>
	/// A cancelled drag start shows the selected colour with the locked outline, and lets
	/// ShowLockedOverlayInChildren, when present, show its overlays.
	/// </summary>
	protected override void OnBeginDragCancelled()
	{
		if (splineMeshHills[0] != null)
		{
			foreach (SplineMeshHill splineMeshHill in splineMeshHills)
			{
				splineMeshHill.SetOutlineColor(outlineParameters.selected);
			}
			ShowLockedOverlay(true);
			ShowOutline();
		}
		if (showKidsLockedOverlay != null)
		{
			showKidsLockedOverlay.ShowLockedOverlays();
		}
	}

	public override void Select()
	{
		if (splineMeshHills[0] != null)
		{
			foreach (SplineMeshHill splineMeshHill in splineMeshHills)
			{
				splineMeshHill.SetOutlineColor(outlineParameters.selected);
				splineMeshHill.SwitchToFatOutline();
				splineMeshHill.SetBending(true);
			}
		}
		SingletonBehavior<GameController>.Instance.AnnounceShowOutlines();
	}

	public override void Deselect()
	{
		SingletonBehavior<GameController>.Instance.AnnounceHideOutlines();
		if (splineMeshHills[0] != null)
		{
			foreach (SplineMeshHill splineMeshHill in splineMeshHills)
			{
				splineMeshHill.SetBending(false);
			}
		}
	}

	/// <summary>
	/// outlineShown turns repeated calls into no-ops; cancelling the pending ResetOutlineColor
	/// keeps a quick hide-then-show from reverting the colour during the fade.
	/// </summary>
	public void ShowOutline()
	{
		if (outlineShown)
		{
			return;
		}
		outlineShown = true;
		CancelInvoke("ResetOutlineColor");
		StartCoroutine(FadeOutline(0, 1));
	}

	public void ShowLockedOverlay(bool show)
	{
		if (splineMeshHills[0] != null)
		{
			foreach (SplineMeshHill splineMeshHill in splineMeshHills)
			{
				if (show)
				{
					splineMeshHill.SwitchToLockedOutline();
				}
				else
				{
					splineMeshHill.SwitchToOutline();
				}
			}
		}
	}

	/// <summary>
	/// The colour reset is delayed by fadeDuration so that it happens once the outline has faded
	/// out.
	/// </summary>
	public void HideOutline()
	{
		if (SingletonBehavior<GameController>.Instance.TutorialKeepOutline)
			return;
		
		if (!outlineShown)
		{
			return;
		}
		outlineShown = false;
		StartCoroutine(FadeOutline(1, 0));
		Invoke("ResetOutlineColor", outlineParameters.fadeDuration);
	}

	/// <summary>
	/// Refreshes the spline through UpdateSpline before placing circles, so the intersections match
	/// the current pointer position.
	/// </summary>
	protected void DrawIntersections (Vector3 pointerPos, int pointerId) {
		if (!drawIntersections) return;
		UpdateSpline((Vector2)pointerPos, pointerId, false);
		DrawIntersections();
	}

	void DrawIntersections() {
		if (!drawIntersections) return;
		int intersectionCounter = 0;
		// Circles are handed out in the order the intersector lists its intersections.
		foreach (var intersection in intersector.intersections.Values)
		{

			// This intersection contains subintersections, reject
			if (intersection.otherInvisible || intersection.invisible || intersection.otherTransitional || intersection.transitional || !intersection.other.intersector.CanUse("Character"))
				continue;

			// This spline is a child or parent spline from the one being terraformed, we ignore it
			if (!drawIntersectionsWithRelatives && IntersectionsAreInSameHierarchy(intersection))
				continue;

			if (intersection.IsVisible())
			{
				if(intersection.type == (int)SplineLine.IntersectionType.Perfect)
				{
					if (intersection.other.Spline.isActiveAndEnabled)
					{
						// Draw the intersection circle closer to the camera 
						Vector3 intersectionPoint = intersection.Position.z < intersection.other.Position.z ? intersection.Position : intersection.other.Position;
						// The smaller z of the two positions is taken and then shifted a further
						// 0.01 toward negative z.
						intersectionPoint.z -= 0.01f;

						GameObject currCircle = intersectionCircles[intersectionCounter];
						currCircle.transform.position = intersectionPoint;
						currCircle.SetActive(true);

						intersectionCounter += 1;
						// Stops once all CIRCLE_COUNT circles are in use, so at most that many are
						// drawn.
						if (intersectionCounter > CIRCLE_COUNT - 1)
						{
							UnityDebug.LogWarning ("This spline " + this.GetPath () + " wants to draw more than " + CIRCLE_COUNT + " intersections. Currently can't do that!");
							break;
						}
					}
				}
			}
		}
		// Disable all other possible circles
		for (int i = intersectionCounter; i < CIRCLE_COUNT; i++)
		{
			intersectionCircles[i].SetActive(false);
		}
	}
	protected override void ForceUpdateIntersector ()
	{
		base.ForceUpdateIntersector ();
		// Circles are not redrawn once forceEndTerraformingCalled is set.
		if (!forceEndTerraformingCalled) {
			DrawIntersections();
		}
	}

	bool IntersectionsAreInSameHierarchy(Intersection intersection)
	{
		// Transform.IsChildOf also returns true for the transform itself, and two root splines
		// share a null parent, so both cases count as relatives.
		return intersection.Spline.transform.IsChildOf(intersection.other.Spline.transform) || intersection.other.Spline.transform.IsChildOf(intersection.Spline.transform) || intersection.Spline.transform.parent == intersection.other.Spline.transform.parent;
	}

	protected virtual Vector3 CalculateNewPosition(FormableNode node, int pointerId, int index, Vector3 mousePosDiff) {
		// After a bounce the node's visible position is frozen, so the drag continues from the
		// virtual posWhileOverLimit.
		Vector3 pos = (bouncedAtLimit) ? node.posWhileOverLimit : node.transform.position;
		Vector3 influencedMousePosDiff = mousePosDiff * GetInfluence(pointerId);
		// Build a circle with radius maxDragDistance around the terraform point and displace the formable nodes that are further that that
		if (influencedMousePosDiff.sqrMagnitude > sqrMaxDragDistance) {
			influencedMousePosDiff = influencedMousePosDiff.normalized * maxDragDistance;
		}
		pos = pos + influencedMousePosDiff;
		return pos;
	}
	IEnumerator FadeOutline(float startAlpha, float targetAlpha)
	{
		if (splineMeshHills[0] == null) yield break;

		outlineRoutine.startTime = Time.time;
		outlineRoutine.startAlpha = startAlpha;
		outlineRoutine.targetAlpha = targetAlpha;
		// A call while a fade runs only rewrites the shared stats: startTime is shifted back so
		// the running loop continues from the current alpha. E.g. with fadeDuration 1, a hide at
		// alpha 0.7 gives InverseLerp(1, 0, 0.7) = 0.3, so the loop resumes at t = 0.3 toward 0,
		// and this call ends.
		if (outlineRoutine.running)
		{
			float alpha = splineMeshHills[0].GetOutlineAlpha();
			float passedTime = Mathf.InverseLerp(outlineRoutine.startAlpha, outlineRoutine.targetAlpha, alpha);
			outlineRoutine.startTime -= outlineParameters.fadeDuration*passedTime;
		}
		else
		{
			outlineRoutine.running = true;
			float time;
			do {
				time = Time.time - outlineRoutine.startTime;
				float currAlpha = Mathf.Lerp(outlineRoutine.startAlpha, outlineRoutine.targetAlpha, time/outlineParameters.fadeDuration);
				foreach (SplineMeshHill splineMeshHill in splineMeshHills)
				{
					splineMeshHill.SetOutlineAlpha(currAlpha);
				}
				yield return null;
			} while (time < outlineParameters.fadeDuration);
			outlineRoutine.running = false;
		}
	}

	void ResetOutlineColor()
	{
		if (splineMeshHills[0] != null)
		{
			foreach (SplineMeshHill splineMeshHill in splineMeshHills)
			{
				splineMeshHill.SetOutlineColor(outlineParameters.normal);
			}
		}
		ShowLockedOverlay(false);
	}

	void OnValidate(){
		// Keeps the cached square in step with inspector edits.
		sqrMaxDragDistance = maxDragDistance*maxDragDistance;
	}
}
