/*
 * Gives a segment's left and right ends, taken from start and end when set, otherwise half a local
 * unit to either side of this object; it is drawn in red as a gizmo.
 */
using UnityEngine;

public class HorizontalLine : MonoBehaviour {
	public Transform start;
	public Transform end;
	public Vector3 Left { get { return start == null ? transform.TransformPoint(new Vector3(-0.5f, 0, 0)) : start.transform.position; } }
	public Vector3 Right { get { return end == null ? transform.TransformPoint(new Vector3(0.5f, 0, 0)) : end.transform.position; } }


	void Start () {
		
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawLine(Left, Right);
	}
}
