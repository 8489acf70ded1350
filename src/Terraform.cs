using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shapes a spline by dragging its formable nodes. SplineSelector drives it per pointer:
/// StartDragging, Drag every frame the pointer moves, EndDragging on release. The pointer's screen
/// movement is turned into a world movement at the depth of the formable node nearest to where the
/// drag started, and subclasses move the nodes in terraform. The spline and its intersector are
/// updated while dragging (at most once a frame) and once more, forced, when shaping ends.
/// Shaping start and end are announced through the spline's SplineEvents (which tell the
/// GameController), or to the GameController directly when there are none.
/// A terraform with a masterTerraform is a slave: it is dragged through its master (see
/// GetMasterTerraform), which passes every drag call on to it, so its spline follows the master's.
/// </summary>
public class Terraform : PoolActive<Terraform>
{
	/// <summary>
	/// The nodes that can be dragged. Filled in Start from the spline's nodes that have a
	/// FormableNode, unless already set.
	/// </summary>
	public List<FormableNode> formableNodes = new List<FormableNode>();

	/// <summary>
	/// Updated together with the spline. Taken from this object in Start, unless already set.
	/// </summary>
	public Intersector intersector;

	/// <summary>
	/// When set, this terraform is shaped only through that one.
	/// </summary>
	public Terraform masterTerraform;

	/// <summary>
	/// Receives the shaping phases. Taken from this object in Start, unless already set.
	/// </summary>
	public SplineEvents splineEvents;

	/// <summary>
	/// Set by subclasses while their nodes bounce back from a limit after a drag.
	/// </summary>
	protected bool bouncing;

	/// <summary>
	/// True from the start of the final update of a shaping until the next shaping starts.
	/// </summary>
	protected bool forceEndTerraformingCalled;

	Spline spline;
	List<Terraform> slaves = new List<Terraform>();

	/// <summary>
	/// Pointers dragging this terraform, with the world z their screen movement is projected to.
	/// </summary>
	Dictionary<int, float> dragDepths = new Dictionary<int, float>();

	/// <summary>
	/// Pointers whose shaping has started (announced) and not yet ended.
	/// </summary>
	HashSet<int> shapingPointers = new HashSet<int>();

	int lastUpdateFrame = -1;

	protected virtual void Start()
	{
		spline = GetComponent<Spline>();
		if (intersector == null)
		{
			intersector = GetComponent<Intersector>();
		}
		if (splineEvents == null)
		{
			splineEvents = GetComponent<SplineEvents>();
		}
		if (formableNodes.Count == 0 && spline != null)
		{
			foreach (SplineNode node in spline.splineNodesArray)
			{
				FormableNode formableNode = (node == null) ? null : node.GetComponent<FormableNode>();
				if (formableNode != null)
				{
					formableNodes.Add(formableNode);
				}
			}
		}
		if (masterTerraform != null && !masterTerraform.slaves.Contains(this))
		{
			masterTerraform.slaves.Add(this);
		}
	}

	/// <summary>
	/// The terraform the player drags to shape this one: the end of the masterTerraform chain.
	/// </summary>
	public Terraform GetMasterTerraform()
	{
		return (masterTerraform == null) ? this : masterTerraform.GetMasterTerraform();
	}

	/// <summary>
	/// A terraform can be dragged if all its slaves can.
	/// </summary>
	public virtual bool CanDrag()
	{
		foreach (Terraform slave in slaves)
		{
			if (slave != null && !slave.CanDrag())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Whether a pointer holds this node.
	/// </summary>
	public virtual bool IsPicked(FormableNode node)
	{
		return false;
	}

	/// <summary>
	/// A drag that was about to begin is refused (e.g. the character stands on the spline).
	/// </summary>
	public void CancelDrag()
	{
		OnBeginDragCancelled();
		if (splineEvents != null)
		{
			splineEvents.ShapingRevoked();
		}
	}

	/// <summary>
	/// The pointer rests on this terraform without dragging yet.
	/// </summary>
	public virtual void Select()
	{
		SingletonBehavior<GameController>.Instance.AnnounceShowOutlines();
	}

	/// <summary>
	/// The pointer that selected this terraform is released without having dragged.
	/// </summary>
	public virtual void Deselect()
	{
		SingletonBehavior<GameController>.Instance.AnnounceHideOutlines();
	}

	public void StartDragging(Vector2 pointerPosition, int pointerId)
	{
		dragDepths[pointerId] = GetDragDepth(pointerPosition);
		startTerraforming(pointerPosition, pointerId);

		foreach (Terraform slave in slaves)
		{
			if (slave != null)
			{
				slave.StartDragging(pointerPosition, pointerId);
			}
		}
	}

	/// <summary>
	/// delta is the pointer's screen movement since the last call (or since pointerPosition - delta).
	/// </summary>
	public void Drag(Vector2 pointerPosition, Vector2 delta, int pointerId)
	{
		float depth;
		if (!dragDepths.TryGetValue(pointerId, out depth))
		{
			return;
		}

		Camera camera = Camera.main;
		Vector3 worldDelta = camera.ScreenToWorldPoint(pointerPosition, depth) - camera.ScreenToWorldPoint(pointerPosition - delta, depth);

		// A slave's nodes follow the master's, so its spline is updated even though it moved none
		// itself.
		if (terraform(worldDelta, pointerId, pointerPosition) || masterTerraform != null)
		{
			UpdateSpline(pointerPosition, pointerId, false);
		}

		foreach (Terraform slave in slaves)
		{
			if (slave != null)
			{
				slave.Drag(pointerPosition, delta, pointerId);
			}
		}
	}

	public void EndDragging(Vector2 pointerPosition, int pointerId)
	{
		if (!dragDepths.Remove(pointerId))
		{
			return;
		}
		endTerraforming(pointerPosition, pointerId, true);

		foreach (Terraform slave in slaves)
		{
			if (slave != null)
			{
				slave.EndDragging(pointerPosition, pointerId);
			}
		}
	}

	/// <summary>
	/// Rebuilds the spline and its intersections now.
	/// </summary>
	public void ForceUpdateSpline()
	{
		lastUpdateFrame = Time.frameCount;
		if (spline != null)
		{
			spline.UpdateSpline();
		}
		ForceUpdateIntersector();
	}

	protected virtual void ForceUpdateIntersector()
	{
		if (intersector != null)
		{
			intersector.UpdateData();
		}
		if (splineEvents != null)
		{
			splineEvents.IntersectionsUpdated();
		}
	}

	/// <summary>
	/// Updates the spline and its intersector, at most once a frame unless forced.
	/// </summary>
	protected void UpdateSpline(Vector2 pointerPos, int pointerId, bool force)
	{
		if (force)
		{
			ForceUpdateSpline();
			return;
		}
		if (lastUpdateFrame == Time.frameCount)
		{
			return;
		}
		lastUpdateFrame = Time.frameCount;
		if (spline != null)
		{
			spline.UpdateSpline();
		}
		if (intersector != null)
		{
			intersector.UpdateData();
		}
	}

	/// <summary>
	/// The share of a pointer's movement given to the nodes: the pointers dragging this terraform
	/// share it equally; a pointer not dragging it has none.
	/// </summary>
	protected float GetInfluence(int pointerId)
	{
		return dragDepths.ContainsKey(pointerId) ? 1f / dragDepths.Count : 0f;
	}

	/// <summary>
	/// Shaping starts. Subclasses call this once they have picked what the pointer drags.
	/// </summary>
	protected virtual void startTerraforming(Vector2 pointerPosition, int pointerId)
	{
		forceEndTerraformingCalled = false;
		if (!shapingPointers.Add(pointerId))
		{
			return;
		}
		if (splineEvents != null)
		{
			splineEvents.ShapingStarted();
		}
		else
		{
			SingletonBehavior<GameController>.Instance.AnnounceShaping();
		}
		OnShapingStarted();
	}

	/// <summary>
	/// Moves the nodes by mousePosDiff (world units); pointerPos is the pointer's screen position.
	/// Returns whether anything was shaped.
	/// </summary>
	protected virtual bool terraform(Vector3 mousePosDiff, int pointerId, Vector3 pointerPos)
	{
		return false;
	}

	/// <summary>
	/// Shaping ends: the spline and intersections get their final update. A pointer whose shaping
	/// never started (or has already ended) only gets the update. resolveFuzzy is false when the
	/// end comes from a bounce, a snap or a new drag rather than the player's release; the final
	/// update is the same either way.
	/// </summary>
	protected virtual void endTerraforming(Vector2 pointerPos, int pointerId, bool resolveFuzzy)
	{
		bool wasShaping = shapingPointers.Remove(pointerId);
		if (wasShaping && splineEvents != null)
		{
			splineEvents.ShapingStopped();
		}

		forceEndTerraformingCalled = true;
		UpdateSpline(pointerPos, pointerId, true);

		if (!wasShaping)
		{
			return;
		}
		// The end may come after the slaves' own (e.g. after a snap tween), so they are updated
		// once more to the final shape.
		foreach (Terraform slave in slaves)
		{
			if (slave != null)
			{
				slave.ForceUpdateSpline();
			}
		}
		OnShapingFinished();
		if (splineEvents != null)
		{
			splineEvents.ShapingDone();
		}
		else
		{
			SingletonBehavior<GameController>.Instance.AnnounceShapingDone();
		}
	}

	protected virtual void OnBeginDragCancelled()
	{
	}

	protected virtual void OnShapingStarted()
	{
	}

	protected virtual void OnShapingFinished()
	{
	}

	/// <summary>
	/// The world z of the formable node nearest to the pointer on screen, else of this object.
	/// </summary>
	float GetDragDepth(Vector2 pointerPosition)
	{
		float depth = transform.position.z;
		float minDistance = float.PositiveInfinity;
		foreach (FormableNode node in formableNodes)
		{
			if (node == null)
			{
				continue;
			}
			float distance = (pointerPosition - (Vector2)Camera.main.WorldToScreenPoint(node.transform.position)).sqrMagnitude;
			if (distance < minDistance)
			{
				minDistance = distance;
				depth = node.transform.position.z;
			}
		}
		return depth;
	}
}
