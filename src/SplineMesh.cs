using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a ribbon mesh along a spline into this object's MeshFilter: segmentCount quads, width
/// wide across the spline's normal. Each vertex is made in mesh space (x across the ribbon's face,
/// y along the normal, z along the tangent), passed through the listed modifiers, then bent onto
/// the spline at its parameter. The mesh is rebuilt when the spline updates or segmentCount
/// changes.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[AddComponentMenu("SuperSplines/Spline Mesh")]
public class SplineMesh : MonoBehaviour
{
    public Spline spline;
    public int segmentCount = 20;
    public float width = 0.1f;
    public List<SplineMeshModifier> meshModifiers = new List<SplineMeshModifier>();

    Mesh mesh;
    int builtFrame = -1;
    int builtSegmentCount = -1;

    List<Vector3> vertices = new List<Vector3>();
    List<Vector3> normals = new List<Vector3>();
    List<Vector4> tangents = new List<Vector4>();
    List<Vector2> uvs = new List<Vector2>();
    List<int> triangles = new List<int>();

    void OnEnable()
    {
        if (spline == null)
            spline = GetComponent<Spline>();

        UpdateMesh();
    }

    void LateUpdate()
    {
        if (spline != null && (spline.UpdateFrame != builtFrame || segmentCount != builtSegmentCount))
            UpdateMesh();
    }

    void UpdateMesh()
    {
        if (spline == null)
            return;

        if (mesh == null)
        {
            mesh = new Mesh();
            mesh.name = "SplineMesh";
            MeshFilter meshFilter = GetComponent<MeshFilter>();
            if (meshFilter != null)
                meshFilter.sharedMesh = mesh;
        }

        vertices.Clear();
        normals.Clear();
        tangents.Clear();
        uvs.Clear();
        triangles.Clear();

        int count = Mathf.Max(segmentCount, 1);
        for (int i = 0; i <= count; i++)
        {
            float param = (float)i / count;
            Vector3 position = spline.GetPositionOnSpline(param);
            Vector3 tangent = spline.GetTangentToSpline(param);
            Vector3 up = spline.GetNormalToSpline(param);
            Vector3 right = Vector3.Cross(up, tangent);

            for (int side = 0; side < 2; side++)
            {
                Vector3 vertex = new Vector3(0f, (side - 0.5f) * width, 0f);
                Vector3 normal = Vector3.right;
                Vector4 meshTangent = new Vector4(0f, 0f, 1f, 1f);
                Vector2 uv = new Vector2(param, side);

                foreach (SplineMeshModifier modifier in meshModifiers)
                {
                    if (modifier == null)
                        continue;
                    vertex = modifier.ModifyVertex(this, vertex, param);
                    normal = modifier.ModifyNormal(this, normal, param);
                    meshTangent = modifier.ModifyTangent(this, meshTangent, param);
                    uv = modifier.ModifyUV(this, uv, param);
                }

                Vector3 bentVertex = position + right * vertex.x + up * vertex.y + tangent * vertex.z;
                Vector3 bentNormal = right * normal.x + up * normal.y + tangent * normal.z;
                Vector3 bentTangent = right * meshTangent.x + up * meshTangent.y + tangent * meshTangent.z;
                Vector3 localTangent = LocalDirection(bentTangent);

                vertices.Add(transform.InverseTransformPoint(bentVertex));
                normals.Add(LocalDirection(bentNormal));
                tangents.Add(new Vector4(localTangent.x, localTangent.y, localTangent.z, meshTangent.w));
                uvs.Add(uv);
            }

            if (i > 0)
            {
                // Vertices a, b are the lower and upper edge of the previous row, c, d of this one.
                int a = (i - 1) * 2, b = a + 1, c = a + 2, d = a + 3;
                triangles.Add(a);
                triangles.Add(b);
                triangles.Add(c);
                triangles.Add(b);
                triangles.Add(d);
                triangles.Add(c);
            }
        }

        mesh.Clear();
        mesh.SetVertices(vertices);
        mesh.SetNormals(normals);
        mesh.SetTangents(tangents);
        mesh.SetUVs(0, uvs);
        mesh.SetTriangles(triangles, 0);
        mesh.RecalculateBounds();

        builtFrame = spline.UpdateFrame;
        builtSegmentCount = segmentCount;
    }

    /// <summary>
    /// A world direction in this transform's local space, normalized.
    /// </summary>
    Vector3 LocalDirection(Vector3 worldDirection)
    {
        return transform.InverseTransformPoint(transform.position + worldDirection).normalized;
    }
}
