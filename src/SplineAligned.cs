/*
 * Keeps a GameObject attached to a spline. It stores a normalized parameter on the spline, places
 * the transform at that point plus an offset, and can also turn the object with the spline's
 * orientation. Start derives the offset, the parameter and the rotation offset from where the
 * object already sits, then subscribes to the spline's SplineEvents so that shape changes move it
 * again. Without SplineEvents, Update polls the spline instead. SwitchSpline moves every
 * subscription, including the child intersectors' shaping-done handlers, each time the spline
 * changes.
 */
using UnityEngine;
using UnityDebugger;

public class SplineAligned : MonoBehaviour, ISplinePosition
{
	[SerializeField]
	Spline spline;
	[Button("AlignToSpline")]
	public ButtonCallback alignToSpline;

	public bool keepOffset;

	public bool rotateWithSpline;
	public bool keepRotationOffset;

	public Vector3 offset;
	public Vector3 rotationOffset;
	public bool updateTransform = true;
	public bool autoUpdateFromSpline = true;
	public bool autoOffset = true;

	[Button("UpdateTransform", "Update position from parameters", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)]
	public ButtonCallback updateCallback;	
	public SplineEvents splineEvents;

	/// <summary>
	/// -1 marks "no spline": UpdateParameterFromPosition writes it when Spline is null, while the
	/// Parameter setter only stores values in 0..1.
	/// </summary>
	private float parameter = -1f;

	/// <summary>
	/// The child intersectors that Start found; their UpdateData follows the spline's shaping done.
	/// </summary>
	Intersector[] intersectors = new Intersector[0];

	/// <summary>
	/// Virtual so subclasses can supply a different offset; CalculatePosition and
	/// UpdateParameterFromPosition read the offset only through this property.
	/// </summary>
	public virtual Vector3 CurrentOffset
	{
		set
		{
			offset = value;
		}
		get
		{
			return offset;
		}
	}

	/// <summary>
	/// Passed to ClampSymetric when CalculateRotation builds the z angle; subclasses can override
	/// it.
	/// </summary>
	protected virtual float RotationLimit 
	{
		get
		{
			return 180f;
		}
	}

	#region properties
	/// <summary>
	/// Setting a spline keeps the object where it is and recomputes the parameter as the closest
	/// point to it, instead of keeping the old parameter.
	/// </summary>
	public virtual Spline Spline 
	{
		set
		{
			SwitchSpline(value);
			UpdateParameterFromPosition();
		}
		get
		{
			return spline;
		}
	}

	public virtual float Parameter
	{
		set
		{
			// Clamped, so 1.5 becomes 1 and -0.2 becomes 0.
			parameter = Mathf.Clamp01(value);
			if(updateTransform)
				UpdateTransform();
		}
		get
		{
			return parameter;
		}
	}

	public float Distance
	{
		set
		{
			Parameter = Spline.ConvertDistanceToNormalizedParameter(value);
		}

		get
		{
			return Spline.ConvertNormalizedParameterToDistance(Parameter);
		}
	}

	public Vector3 Position 
	{
		set
		{
			// The position is written first so UpdateParameterFromPosition can project it, minus
			// the offset, onto the spline; the transform is then snapped to that spline point plus
			// the offset, so a point off the spline ends up on it.
			transform.position = value;
			UpdateParameterFromPosition();
			transform.position = CalculatePosition();
		}

		get
		{
			// Returns the spline point without the offset, unlike CalculatePosition.
			return Spline.GetPositionOnSpline(Parameter);
		}
	}

	public Quaternion Rotation
	{
		get
		{
			return Spline == null ? Quaternion.identity : Spline.GetOrientationOnSpline(Parameter);
		}
	}
	#endregion

	public bool IsContained(SplineReference splineRef)
	{
		return splineRef.Contains(Spline);
	}

	public void Set(ISplinePosition splinePosition)
	{
		Set(splinePosition.Spline, splinePosition.Parameter);
	}

	/// <summary>
	/// Unlike the Spline setter, the given parameter is kept, and the transform moves to it when
	/// updateTransform is set.
	/// </summary>
	public void Set(Spline s, float t)
	{
		SwitchSpline(s);
		Parameter = t;
	}

	#region events
	protected virtual void Awake()
	{

	}
	protected virtual void Start ()
	{
		// The offset becomes the vector from the closest spline point to the current position, so
		// the object stays where it was placed in the scene.
		if(keepOffset && Spline != null)
		{
			var splineParam = Spline.GetClosestPointParam(transform.position);
			var closestSplinePoint = Spline.GetPositionOnSpline(splineParam);
			offset = transform.position - closestSplinePoint;
		}

		// Routes the offset through the virtual setter so subclasses see it before the parameter
		// is computed.
		CurrentOffset = offset;

		// Forced because spline already equals the field; this removes any handler OnEnable added
		// and subscribes again, so it is registered once.
		SwitchSpline(spline, true);
		UpdateParameterFromPosition();

		if(keepRotationOffset && spline != null)
		{
			var splineEuler = Rotation.eulerAngles;
			// Inverse of CalculateRotation: with this offset, x = offset.x + spline z and z =
			// offset.z - spline x give back the current local angles, so the first UpdateTransform
			// keeps the object's rotation, apart from the z clamp.
			rotationOffset = new Vector3(transform.localEulerAngles.x - splineEuler.z, transform.localEulerAngles.y, transform.localEulerAngles.z + splineEuler.x);
		}

		if(updateTransform)
			UpdateTransform();

		if(spline != null)
		{
			// Found here, after SwitchSpline ran with the empty array, so their handlers are added
			// separately below.
			intersectors = GetComponentsInChildren<Intersector>();

			foreach(var intersector in intersectors)
				Spline.GetComponent<SplineEvents>().AddShapingDone(intersector.UpdateData);
		}
	}

	protected virtual void OnDrawGizmosSelected()
	{
		if(Spline != null)
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawSphere(CalculatePosition(), 0.2f);
		}
	}

	protected virtual void Update()
	{

		// Polling fallback used only when no SplineEvents was found, since otherwise SplineUpdated
		// already reacts to shape changes.
		if(autoUpdateFromSpline && Spline != null && Spline.HasBeenUpdated && splineEvents == null)
			UpdateTransform();
	}

	public void AlignToSpline()
	{
		if(Spline == null)
		{
			Debug.LogWarning("Can't align with no spline set", this);
			return;
		}

		// A MoveOnSplineOffsetOverwrite on the spline replaces this component's own offset for the
		// alignment.
		var moveOnSplineOffset = Spline.GetComponent<MoveOnSplineOffsetOverwrite>();
		var offsetTemp = moveOnSplineOffset == null ? offset : moveOnSplineOffset.offset;
		// The offset is removed before projecting, so the anchor point rather than the offset
		// object lands on the spline; the parameter field is left unchanged.
		var splineParam = Spline.GetClosestPointParam(transform.position - offsetTemp);
		var closestSplinePoint = Spline.GetPositionOnSpline(splineParam);

		transform.position = closestSplinePoint + offsetTemp;
	}

	protected virtual void OnEnable()
	{
		// Also refreshes splineEvents; OnEnable can run before Start, which then re-subscribes
		// with force.
		SubscribeShapeUpdated();
	}

	protected virtual void OnDisable()
	{
		if(splineEvents != null)
			splineEvents.RemoveShapeUpdated(SplineUpdated);
	}

	protected virtual void OnDestroy()
	{
		if(splineEvents != null)
			foreach(var intersector in intersectors)
				splineEvents.RemoveShapingDone(intersector.UpdateData);
	}

	protected virtual void SwitchSpline(Spline s, bool force = false)
	{
		Debugger.Assert(s == null || s.isActiveAndEnabled, "Trying to set an inactive spline for " + this.GetPath());
		// The same spline without force does nothing, so repeated sets do not subscribe again.
		if(s == spline && !force)
			return;

		// The handlers are removed from the old spline first so a swap never leaves them subscribed
		// twice or to a stale spline; the child intersectors' updates move to the new one.
		if(splineEvents != null)
		{
			splineEvents.RemoveShapeUpdated(SplineUpdated);
			foreach(var intersector in intersectors)
				splineEvents.RemoveShapingDone(intersector.UpdateData);
		}

		spline = s;
		
		SubscribeShapeUpdated();
		if(splineEvents != null)
			foreach(var intersector in intersectors)
				splineEvents.AddShapingDone(intersector.UpdateData);
	}

	void SubscribeShapeUpdated()
	{
		// A spline without a SplineEvents component leaves splineEvents null, which turns on the
		// polling in Update.
		splineEvents = spline == null ? null : spline.GetComponent<SplineEvents>();

		if(splineEvents != null)
			splineEvents.AddShapeUpdated(SplineUpdated);
	}

	public void UpdateTransform()
	{
		if(Spline != null)
		{
			transform.position = CalculatePosition();

			if(rotateWithSpline)
				transform.localEulerAngles = CalculateRotation();
		}
	}
		
	public Vector3 CalculatePosition()
	{
		return Spline.GetPositionOnSpline(Parameter) + CurrentOffset;
	}

	protected virtual void UpdateParameterFromPosition()
	{
		// Subtracting the offset finds the spline point the object is anchored to; for example, a
		// transform at (0,2,0) with offset (0,2,0) looks up the point closest to the origin.
		parameter = Spline == null ? -1 : Spline.GetClosestPointParam(transform.position - CurrentOffset);
	}
	#endregion

	#region callbacks
	protected void SplineUpdated()
	{
		UpdateTransform();
	}
	#endregion

	#region helper functions
	public Vector3 CalculateRotation()
	{
		return CalculateRotation(Rotation);
	}

	public Vector3 CalculateRotation(Quaternion quaternion)
	{			
		// Maps the spline's euler z to local x and minus its x to local z, and keeps
		// rotationOffset.y as the y angle.
		var splineEuler = quaternion.eulerAngles;

		return new Vector3(rotationOffset.x + splineEuler.z, rotationOffset.y, (rotationOffset.z - splineEuler.x).ClampSymetric(360, RotationLimit));
	}
	#endregion
}
