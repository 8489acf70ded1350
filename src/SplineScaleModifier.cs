/*
 * Mesh modifier that scales each vertex by a factor the MapFloat derives from the spline
 * parameter, leaving UVs, normals and tangents unchanged.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Scale Modifier (using Map Float)")]
public class SplineScaleModifier : SplineMeshModifier
{
	/// <summary>
	/// Keeps values serialized under the old field name range.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs("range")]
	public MapFloat fromParameterToScale = new MapFloat(0, 1, 1, 2);

	public override Vector3 ModifyVertex(SplineMesh splineMesh, Vector3 vertex, float splineParam)
	{
		// Multiplying the vertex scales it about the mesh origin, so the cross-section widens or
		// narrows along the spline.
		return vertex * fromParameterToScale.Map(splineParam);
	}

	public override Vector2 ModifyUV(SplineMesh splineMesh, Vector2 uvCoord, float splineParam)
	{
		//UV in Mesh Space is dumb
		return uvCoord;
	}

	public override Vector3 ModifyNormal(SplineMesh splineMesh, Vector3 normal, float splineParam)
	{
		return normal;
	}

	public override Vector4 ModifyTangent(SplineMesh splineMesh, Vector4 tangent, float splineParam)
	{
		return tangent;
	}
}
