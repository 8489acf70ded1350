/*
 * Wraps a transform as a spline control point with a tension, a local normal and a custom value.
 * LateUpdate stamps updateFrame with the current frame whenever the transform has changed, then
 * clears the flag so the next change is detected. Each node keeps NodeParameters per spline,
 * created on first lookup with position and length 0.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("SuperSplines/Spline Node")]
public class SplineNode : MonoBehaviour
{
    public float customValue;
    [HideInInspector]
    public Spline spline;

    public float tension = 1f;
    public Vector3 normal = Vector3.up;

	public Vector3 Position
	{
		get { 
			return transform.position; 
		}
		set{
			transform.position = value;
		}
	}
	
	public Quaternion Rotation
	{
		get { 
			return transform.rotation; 
		}
		set {
			transform.rotation = value;
		}
	}

    public float CustomValue
    {
        get { return customValue; }
		set {
			customValue = value;
		}
    }

    public Vector3 TransformedNormal
    {
        get { return transform.TransformDirection(normal); }
    }

    private NodeParameterRegister parameters = new NodeParameterRegister();

	

	public int updateFrame
	{
		get;
		private set;
	}
	void Start()
	{
		updateFrame = Time.frameCount;
	}

	void LateUpdate()
	{
		if(transform.hasChanged)
		{
			updateFrame = Time.frameCount;
			transform.hasChanged = false;
		}
	}
	
	/// <summary>
	/// Indexing through this type adds a zeroed entry for a spline that is not yet present instead
	/// of throwing, so lookups such as Parameters[spline] always return an object.
	/// </summary>
	public sealed class NodeParameterRegister : Dictionary<Spline, NodeParameters>
	{
		public NodeParameters this[Spline spline]
		{
			get
			{				
				if(!ContainsKey(spline))
					Add (spline, new NodeParameters(spline, 0, 0));
				return base[spline];
			}
		}
	}
	
	public NodeParameterRegister Parameters
	{
		get{ return parameters; }
	}
}

public class NodeParameters
{
    /// <summary>
    /// Stored as double and read back as float through PosInSpline and Length.
    /// </summary>
    public double position;
    public double length;
    public Spline spline;

    public NodeParameters(Spline spline, float position, float length)
    {
        this.position = position;
        this.length = length;
        this.spline = spline;
    }

    public float PosInSpline
    {
        get { return (float)position; }
    }

    public float Length
    {
        get { return (float)length; }
    }
	
	public void Reset()
    {
		position = 0;
        length = 0;
	}
}
