using UnityEngine;

// custom mesh modifier template

// you have to inherit from SplineMeshModifier
[AddComponentMenu("SuperSplines/Other/Spline Mesh Modifiers/Mesh Modifier Template")]
public class MoveVerticesBelowCurve : SplineMeshModifier {
    public float moveOffset;
    public override Vector3 ModifyVertex(SplineMesh splineMesh, Vector3 vertex, float splineParam) {
        // Only the mesh on this same GameObject is changed; other spline meshes that list this
        // modifier get their vertices back untouched.
        if (this.gameObject.GetInstanceID() != splineMesh.gameObject.GetInstanceID()) {
            return vertex;
        }
        var normal = splineMesh.spline.GetNormalToSpline(splineParam);
        // Shifts each vertex against the spline normal; a positive moveOffset moves it below the
        // curve, a negative one above it.
        return vertex - normal * moveOffset;
    }

    // you can override these 3 functions if you want to change the normals/tangents/uv's too
    public override Vector3 ModifyNormal(SplineMesh splineMesh, Vector3 normal, float splineParam) {
        return normal;
    }

    public override Vector4 ModifyTangent(SplineMesh splineMesh, Vector4 tangent, float splineParam) {
        return tangent;
    }

    public override Vector2 ModifyUV(SplineMesh splineMesh, Vector2 uvCoord, float splineParam) {
        return uvCoord;
    }
}
