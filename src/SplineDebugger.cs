using UnityEngine;

/// <summary>
/// This only draws a debug cube at the chosen parameter.
/// </summary>
[RequireComponent(typeof(Spline))]
public class SplineDebugger : MonoBehaviour
{
	[Range(0.0f, 1.0f)]
	public float parameter;

	Spline spline;
	// Use this for initialization
	void Start () 
	{
		spline = GetComponent<Spline>();
	}
	
	void OnDrawGizmos()
	{
		// The editor draws gizmos before Start has run, too.
		if (spline == null)
			spline = GetComponent<Spline>();
		Gizmos.color = Color.cyan;
		Gizmos.DrawCube(spline.GetPositionOnSpline(parameter), Vector3.one);
	}
}
