using UnityEngine;

public static class DebugDraw
{
	// Draw a Gizmos rectangle (non-filled)
	// coordinates can be world units or screen units, determined by the worldUnits boolean
	public static void DrawRect(Rect rect, float z = float.PositiveInfinity, bool worldUnits = true)
	{
		// Positive infinity stands for an omitted z and becomes the main camera's near clip plane.
		if (z == float.PositiveInfinity) {z = Camera.main.nearClipPlane;}
		Vector3[] corners = new Vector3[4];
		corners[0] = new Vector3(rect.xMin, rect.yMax, z);
		corners[1] = new Vector3(rect.xMax, rect.yMax, z);
		corners[2] = new Vector3(rect.xMin, rect.yMin, z);
		corners[3] = new Vector3(rect.xMax, rect.yMin, z);
		// For screen units z is the distance from the camera used by ScreenToWorldPoint.
		if (!worldUnits)
		{
			for (int i = 0; i < 4; i++)
			{
				corners[i] = Camera.main.ScreenToWorldPoint(corners[i]);
			}
		}
		Gizmos.DrawLine(corners[0], corners[1]);
		Gizmos.DrawLine(corners [2], corners [3]);
		Gizmos.DrawLine(corners [0], corners [2]);
		Gizmos.DrawLine(corners [1], corners [3]);
	}
}
