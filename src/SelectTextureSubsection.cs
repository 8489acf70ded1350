/*
 * Leaves vertex, normal and tangent data unchanged and remaps each UV into the texture rectangle
 * set by offset and extent.
 */
using UnityEngine;
using UnityEngine.Events;

public class SelectTextureSubsection : SplineMeshModifier {

    public Vector2 offset = Vector2.zero;
    public Vector2 extent = Vector2.one;
    bool overScale;

    void Start() {
    }

    public override Vector3 ModifyVertex(SplineMesh splineMesh, Vector3 vertex, float splineParam) {
        return vertex;
    }
    public override Vector3 ModifyNormal(SplineMesh splineMesh, Vector3 normal, float splineParam) {
        return normal;
    }
    public override Vector4 ModifyTangent(SplineMesh splineMesh, Vector4 tangent, float splineParam) {
        return tangent;
    }

    /// <summary>
    /// Scale by extent, then shift by offset: extent (0.5,1) with offset (0.5,0) turns u 0..1 into
    /// 0.5..1 and keeps v.
    /// </summary>
    public override Vector2 ModifyUV(SplineMesh splineMesh, Vector2 uvCoord, float splineParam) {
        Vector2 newUV = Vector2.zero;
        newUV.x = this.offset.x + uvCoord.x * this.extent.x;
        newUV.y = this.offset.y + uvCoord.y * this.extent.y;
        return newUV;
    }
}
