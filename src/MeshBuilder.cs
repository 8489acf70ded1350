using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Collects vertex data and indices in lists and writes them into a Unity Mesh. Per-vertex lists
/// (Normals, Tangents, UVs, UVs2, UVs3, Colors) must each end up with exactly one entry per vertex,
/// or they are left out of the mesh.
/// </summary>
public class MeshBuilder {
    /// <summary>
    /// List of mesh vertices
    /// </summary>
    public List<Vector3> Vertices = new List<Vector3>();
    /// <summary>
    /// List of mesh normals
    /// </summary>
    public List<Vector3> Normals = new List<Vector3>();
    /// <summary>
    /// List of mesh tangents
    /// </summary>
    public List<Vector4> Tangents = new List<Vector4>();
    /// <summary>
    /// List of mesh uvs
    /// </summary>
    public List<Vector2> UVs = new List<Vector2>();
    /// <summary>
    /// List of mesh uvs2
    /// </summary>
    public List<Vector2> UVs2 = new List<Vector2>();
    /// <summary>
    /// List of mesh uvs3
    /// </summary>
    public List<Vector2> UVs3 = new List<Vector2>();
    /// <summary>
    /// List of mesh colors
    /// </summary>
    public List<Color32> Colors = new List<Color32>();
    /// <summary>
    /// List of indices
    /// </summary>
    public List<int> Indices = new List<int>();
    /// <summary>
    /// List of submesh indices
    /// </summary>
    public List<List<int>> SubMeshIndices = new List<List<int>>();
    /// <summary>
    /// Temporary Vector3
    /// </summary>
    private Vector3 tmpV3 = Vector3.zero;


    /// <summary>
    /// Zero means the builder uses the single Indices list; above zero it uses SubMeshIndices
    /// instead, and Indices is then ignored for triangle meshes.
    /// </summary>
    private int numSubmeshes = 0;

    /// <summary>
    /// Create mesh from builded lists
    /// </summary>
    /// <param name="name">Name of mesh</param>
    /// <param name="topology">Topology of mesh (Triangles, Lines, Points)</param>
    public Mesh CreateMesh(string name, MeshTopology topology = MeshTopology.Triangles) {
        Mesh mesh = new Mesh();
        // subMeshCount is set before any SetTriangles call because SetTriangles with a submesh
        // index at or above the count fails.
        if (numSubmeshes > 0) {
            mesh.subMeshCount = numSubmeshes;
        }
        mesh.SetVertices(Vertices);
        // Only triangle topology honours submeshes; lines and points always go into submesh 0 from
        // Indices, whatever SetSubmeshCount was given.
        if (topology == MeshTopology.Triangles) {
            if (numSubmeshes > 0) {
                for (int i = 0; i < numSubmeshes; i++) {
                    mesh.SetTriangles(SubMeshIndices[i], i);
                }
            }
            else {
                mesh.SetTriangles(Indices, 0);
            }
        }
        else {
            mesh.SetIndices(Indices.ToArray(), topology, 0);
        }
        // Optional channels are written only when their count matches the vertex count exactly, so
        // a list that is one short or one long is silently dropped rather than raising an error.
        int requiredCount = mesh.vertices.Length;
        if (Normals.Count == requiredCount) {
            mesh.SetNormals(Normals);
        }
        if (Tangents.Count == requiredCount) {
            mesh.SetTangents(Tangents);
        }
        if (UVs.Count == requiredCount) {
            mesh.SetUVs(0, UVs);
        }
        if (UVs2.Count == requiredCount) {
            mesh.SetUVs(1, UVs2);
        }
        if (UVs3.Count == requiredCount) {
            mesh.SetUVs(2, UVs3);
        }
        if (Colors.Count == requiredCount) {
            mesh.SetColors(Colors);
        }
        // Bounds are recalculated last so culling sees the final vertex positions.
        mesh.RecalculateBounds();
        mesh.name = name;
        return mesh;
    }
    /// <summary>
    /// Set values to mesh that was already instatiated
    /// </summary>
    /// <param name="mesh">Mesh that will be filed with data</param>
    /// <param name="topology">Topology of mesh (Triangles, Lines, Points)</param>
    public Mesh SetMesh(Mesh mesh, MeshTopology topology = MeshTopology.Triangles) {
        // The old vertices and indices are cleared first, so fewer new vertices are not refused
        // for old indices, and every index set next must point inside the new vertex list.
        mesh.Clear();
        mesh.SetVertices(Vertices);
        if (topology == MeshTopology.Triangles) {
            if (numSubmeshes > 0) {
                // subMeshCount is changed only when it differs, so a mesh whose count already
                // matches keeps its existing submesh layout while its triangles are replaced.
                if (mesh.subMeshCount != numSubmeshes) {
                    mesh.subMeshCount = numSubmeshes;
                }
                for (int i = 0; i < numSubmeshes; i++) {
                    mesh.SetTriangles(SubMeshIndices[i], i);
                }
            }
            else {
                mesh.SetTriangles(Indices, 0);
            }
        }
        else {
            mesh.SetIndices(Indices.ToArray(), topology, 0);
        }
        int requiredCount = mesh.vertices.Length;
        if (Normals.Count == requiredCount) {
            mesh.SetNormals(Normals);
        }
        if (Tangents.Count == requiredCount) {
            mesh.SetTangents(Tangents);
        }
        if (UVs.Count == requiredCount) {
            mesh.SetUVs(0, UVs);
        }
        if (UVs2.Count == requiredCount) {
            mesh.SetUVs(1, UVs2);
        }
        if (UVs3.Count == requiredCount) {
            mesh.SetUVs(2, UVs3);
        }
        if (Colors.Count == requiredCount) {
            mesh.SetColors(Colors);
        }
        mesh.RecalculateBounds();
        return mesh;
    }
    /// <summary>
    /// Adding new triangle with three indices (where index is index in vertices)
    /// </summary>
    /// <param name="index0">Triangle index</param>
    /// <param name="index1">Triangle index</param>
    /// <param name="index2">Triangle index</param>
    public void AddTriangle(int index0, int index1, int index2) {
        Indices.Add(index0);
        Indices.Add(index1);
        Indices.Add(index2);
    }
    /// <summary>
    /// Adding new triangle with three indices (where index is index in vertices) to selected submesh
    /// </summary>
    /// <param name="index0">Triangle indix</param>
    /// <param name="index1">Triangle indix</param>
    /// <param name="index2">Triangle indix</param>
    /// <param name="subMesh">SubMesh index</param>
    public void AddTriangle(int index0, int index1, int index2, int subMesh) {
        // SetSubmeshCount must have run first; otherwise SubMeshIndices is empty and the index
        // throws.
        SubMeshIndices[subMesh].Add(index0);
        SubMeshIndices[subMesh].Add(index1);
        SubMeshIndices[subMesh].Add(index2);
    }
    /// <summary>
    /// Adding new quad with four indices (where index is index in vertices)
    /// </summary>
    /// <param name="index0">Triangle indix</param>
    /// <param name="index1">Triangle indix</param>
    /// <param name="index2">Triangle indix</param>
    /// <param name="index3">Triangle indix</param>
    public void AddQuad(int index0, int index1, int index2, int index3) {
        // Splits the quad along the diagonal from index1 to index3; the four indices must go
        // around the quad in order, e.g. 0,1,2,3 gives triangles 0,1,3 and 1,2,3.
        AddTriangle(index0, index1, index3);
        AddTriangle(index1, index2, index3);
    }
    /// <summary>
    /// Adding new line
    /// </summary>
    /// <param name="start">Line start</param>
    /// <param name="end">Line end</param>
    /// <param name="front">Filled when camera for ex.</param>
    /// <param name="lineWidth">Width of line</param>
    /// <param name="normals">Normal of vertices in lines (could be gradient)</param>
    public void AddLine(Vector3 start, Vector3 end, Vector3 front, float lineWidth, Vector3 normals) {
        // Adds one normal per vertex the line creates (four), keeping Normals the same length as
        // Vertices.
        AddLine(start, end, front, lineWidth);
        for (int i = 0; i < 4; i++) {
            Normals.Add(normals);
        }
    }
    /// <summary>
    /// Adding new line without vertex sharing (extrude field) - EXPERIMENTAL
    /// </summary>
    /// <param name="start">Line start</param>
    /// <param name="end">Line end</param>
    /// <param name="front">Filled when camera for ex.</param>
    /// <param name="lineWidth">Width of line</param>
    /// <param name="tangents">Tangents of vertices in lines (could be gradient)</param>
    public void AddLineExtrude(Vector3 start, Vector3 end, Vector3 front, float lineWidth, Vector4 tangents) {
        // Four tangents match the four vertices the extrude line adds, so Tangents stays aligned
        // with Vertices.
        AddLineExtrude(start, end, front, lineWidth);
        for (int i = 0; i < 4; i++) {
            Tangents.Add(tangents);
        }
    }
    /// <summary>
    /// Adding new line rendered with GL.LINES/GL.POINTS with no width and only on vertex/position
    /// it has no triangles, only indices in line/point topology
    /// </summary>
    /// <param name="start">Line start</param>
    /// <param name="end">Line end</param>
    public void AddVertexLine(Vector3 start, Vector3 end) {
        Vertices.Add(start);
        Vertices.Add(end);
        // Each line adds two vertices and two indices, so these indices only make sense with Lines
        // or Points topology, not Triangles.
        Indices.Add(Vertices.Count - 2);
        Indices.Add(Vertices.Count - 1);
    }
    /// <summary>
    /// Adding new line
    /// </summary>
    /// <param name="start">Line start</param>
    /// <param name="end">Line end</param>
    /// <param name="front">Filled when camera for ex.</param>
    /// <param name="lineWidth">Width of line</param>
    public void AddLine(Vector3 start, Vector3 end, Vector3 front, float lineWidth) {
        // The offset is perpendicular to both the line and front, so the strip faces front. If the
        // line is parallel to front, or start equals end, the cross product is zero and all four
        // vertices collapse onto the line.
        Vector3 cross = Vector3.Cross(end - start, front);
        // lineWidth is the offset to each side, so the strip is twice lineWidth wide.
        cross = cross.normalized * lineWidth;
        Vertices.Add(start - cross);
        Vertices.Add(start + cross);
        Vertices.Add(end - cross);
        Vertices.Add(end + cross);
        // With the four new vertices n..n+3 (start-, start+, end-, end+), this builds triangles
        // n+1,n+3,n and n+3,n+2,n.
        AddTriangle(Vertices.Count - 3, Vertices.Count - 1, Vertices.Count - 4);
        AddTriangle(Vertices.Count - 1, Vertices.Count - 2, Vertices.Count - 4);
    }
    /// <summary>
    /// Adding new line without vertex sharing (extrude field) - EXPERIMENTAL
    /// </summary>
    /// <param name="start">Line start</param>
    /// <param name="end">Line end</param>
    /// <param name="front">Filled when camera for ex.</param>
    /// <param name="lineWidth">Width of line</param>
    public void AddLineExtrude(Vector3 start, Vector3 end, Vector3 front, float lineWidth) {
        // The sideways offset is not applied to the positions here; it is stored in Normals, so
        // the strip has zero width until something reads those normals and pushes the vertices
        // apart.
        Vector3 cross = Vector3.Cross(end - start, front);
        cross = cross.normalized * lineWidth;
        Vertices.Add(start);
        Vertices.Add(start);
        Vertices.Add(end);
        Vertices.Add(end);
        // Every vertex gets a normal, so mixing this with AddLine (which adds none) leaves Normals
        // shorter than Vertices and the normals are then dropped from the mesh.
        Normals.Add(-cross);
        Normals.Add(cross);
        Normals.Add(-cross);
        Normals.Add(cross);
        AddTriangle(Vertices.Count - 3, Vertices.Count - 1, Vertices.Count - 4);
        AddTriangle(Vertices.Count - 1, Vertices.Count - 2, Vertices.Count - 4);
    }
    /// <summary>
    /// Adding new quad with normal filling
    /// </summary>
    /// <param name="bottomLeft">Bottom left vertex of quad</param>
    /// <param name="toTop">Top vertex from bottom left</param>
    /// <param name="toRight">Right vertex from bottom left</param>
    public void AddAntiAliasQuad(Vector3 bottomLeft, Vector3 toTop, Vector3 toRight) {
        // First ring: the quad itself, four vertices in the order bottom-left, top-left,
        // top-right, bottom-right, all with normal +Z.
        Vertices.Add(bottomLeft);
        Vertices.Add(bottomLeft + toTop);
        Vertices.Add(bottomLeft + toTop + toRight);
        Vertices.Add(bottomLeft + toRight);
        tmpV3.x = 0;
        tmpV3.y = 0;
        tmpV3.z = 1;
        Normals.Add(tmpV3);
        Normals.Add(tmpV3);
        Normals.Add(tmpV3);
        Normals.Add(tmpV3);
        // lastVectors is the index of this quad's bottom-left vertex; the second ring that follows
        // is lastVectors+4 to +7.
        int lastVectors = Vertices.Count - 4;
        AddTriangle(lastVectors, lastVectors + 1, lastVectors + 3);
        AddTriangle(lastVectors + 3, lastVectors + 1, lastVectors + 2);
        // Second ring: the same four corners again, each with a diagonal normal pointing outward
        // from the quad in XY. Together with the first ring they build a border of zero-area
        // triangles whose vertices share positions and differ only in normal.
        Vertices.Add(bottomLeft);
        tmpV3.x = bottomLeft.x + toTop.x;
        tmpV3.y = bottomLeft.y + toTop.y;
        tmpV3.z = bottomLeft.z + toTop.z;
        Vertices.Add(tmpV3);
        tmpV3.x = bottomLeft.x + toTop.x + toRight.x;
        tmpV3.y = bottomLeft.y + toTop.y + toRight.y;
        tmpV3.z = bottomLeft.z + toTop.z + toRight.z;
        Vertices.Add(tmpV3);
        tmpV3.x = bottomLeft.x + toRight.x;
        tmpV3.y = bottomLeft.y + toRight.y;
        tmpV3.z = bottomLeft.z + toRight.z;
        Vertices.Add(tmpV3);
        // z is set only once here and stays 0 for the next three normals; only x and y change.
        tmpV3.x = -1;
        tmpV3.y = -1;
        tmpV3.z = 0;
        Normals.Add(tmpV3);
        tmpV3.x = -1;
        tmpV3.y = 1;
        Normals.Add(tmpV3);
        tmpV3.x = 1;
        tmpV3.y = 1;
        Normals.Add(tmpV3);
        tmpV3.x = 1;
        tmpV3.y = -1;
        Normals.Add(tmpV3);
        // Eight triangles, two per edge, join each inner corner to its outer twin on the left,
        // top, right and bottom edges.
        Indices.Add(lastVectors + 4);
        Indices.Add(lastVectors + 5);
        Indices.Add(lastVectors + 1);
        Indices.Add(lastVectors + 4);
        Indices.Add(lastVectors + 1);
        Indices.Add(lastVectors);
        Indices.Add(lastVectors + 5);
        Indices.Add(lastVectors + 6);
        Indices.Add(lastVectors + 2);
        Indices.Add(lastVectors + 5);
        Indices.Add(lastVectors + 2);
        Indices.Add(lastVectors + 1);
        Indices.Add(lastVectors + 2);
        Indices.Add(lastVectors + 6);
        Indices.Add(lastVectors + 3);
        Indices.Add(lastVectors + 6);
        Indices.Add(lastVectors + 7);
        Indices.Add(lastVectors + 3);
        Indices.Add(lastVectors);
        Indices.Add(lastVectors + 3);
        Indices.Add(lastVectors + 7);
        Indices.Add(lastVectors);
        Indices.Add(lastVectors + 7);
        Indices.Add(lastVectors + 4);
    }
    /// <summary>
    /// Set vertices list with capacity
    /// </summary>
    /// <param name="capacity">Vertices list count</param>
    public void SetCapacityVertices(int capacity) {
        Vertices.Capacity = capacity;
    }
    /// <summary>
    /// Set normals list with capacity
    /// </summary>
    /// <param name="capacity">Normals list count</param>
    public void SetCapacityNormals(int capacity) {
        Normals.Capacity = capacity;
    }
    /// <summary>
    /// Set tangents list with capacity
    /// </summary>
    /// <param name="capacity">Tangents list count</param>
    public void SetCapacityTangents(int capacity) {
        Tangents.Capacity = capacity;
    }
    /// <summary>
    /// Set uvs list with capacity
    /// </summary>
    /// <param name="capacity">Uvs list count</param>
    public void SetCapacityUVs(int capacity) {
        UVs.Capacity = capacity;
    }
    /// <summary>
    /// Set uvs2 list with capacity
    /// </summary>
    /// <param name="capacity">Uvs2 list count</param>
    public void SetCapacityUVs2(int capacity) {
        UVs2.Capacity = capacity;
    }
    /// <summary>
    /// Set uvs3 list with capacity
    /// </summary>
    /// <param name="capacity">Uvs3 list count</param>
    public void SetCapacityUVs3(int capacity) {
        UVs3.Capacity = capacity;
    }
    /// <summary>
    /// Set colors list with capacity
    /// </summary>
    /// <param name="capacity">Colors list count</param>
    public void SetCapacityColors(int capacity) {
        Colors.Capacity = capacity;
    }
    /// <summary>
    /// Set indices list with capacity
    /// </summary>
    /// <param name="capacity">Indices list count</param>
    /// <param name="subMesh">Selected SubMesh index</param>
    public void SetCapacityIndices(int capacity, int subMesh = 0) {
        // Needs SetSubmeshCount first; subMesh 0 also fails when no submeshes were set up.
        SubMeshIndices[subMesh].Capacity = capacity;
    }
    /// <summary>
    /// Grow vertices list if needed, Vertices.Capacity
    /// </summary>
    /// <param name="capacity">Vertices count</param>
    public void GrowIfNeededVertices(int capacity) {
        if (capacity > Vertices.Capacity) {
            Vertices.Capacity = capacity;
        }
    }
    /// <summary>
    /// Grow normals list if needed, Normals.Capacity
    /// </summary>
    /// <param name="capacity">Normals count</param>
    public void GrowIfNeededNormals(int capacity) {
        if (capacity > Normals.Capacity) {
            Normals.Capacity = capacity;
        }
    }
    /// <summary>
    /// Grow tangents list if needed, Tangents.Capacity
    /// </summary>
    /// <param name="capacity">Tangents count</param>
    public void GrowIfNeededTangents(int capacity) {
        if (capacity > Tangents.Capacity) {
            Tangents.Capacity = capacity;
        }
    }
    /// <summary>
    /// Grow uvs list if needed, Uvs.Capacity
    /// </summary>
    /// <param name="capacity">Uvs count</param>
    public void GrowIfNeededUVs(int capacity) {
        if (capacity > UVs.Capacity) {
            UVs.Capacity = capacity;
        }
    }
    /// <summary>
    /// Grow uvs2 list if needed, Uvs2.Capacity
    /// </summary>
    /// <param name="capacity">Uvs2 count</param>
    public void GrowIfNeededUVs2(int capacity) {
        if (capacity > UVs2.Capacity) {
            UVs2.Capacity = capacity;
        }
    }
    /// <summary>
    /// Grow uvs3 list if needed, Uvs3.Capacity
    /// </summary>
    /// <param name="capacity">Uvs3 count</param>
    public void GrowIfNeededUVs3(int capacity) {
        if (capacity > UVs3.Capacity) {
            UVs3.Capacity = capacity;
        }
    }
    /// <summary>
    /// Grow colors list if needed, Colors.Capacity
    /// </summary>
    /// <param name="capacity">Colors count</param>
    public void GrowIfNeededColors(int capacity) {
        if (capacity > Colors.Capacity) {
            Colors.Capacity = capacity;
        }
    }
    /// <summary>
    /// Grow indices if needed, Indices.Capacity
    /// </summary>
    /// <param name="capacity">Indices count</param>
    public void GrowIfNeededSingleIndices(int capacity) {
        if (capacity > Indices.Capacity) {
            Indices.Capacity = capacity;
        }
    }
    /// <summary>
    /// Grow indices if needed, Indices.Capacity
    /// </summary>
    /// <param name="capacity">Indices count</param>
    /// <param name="subMesh">Selected SubMesh index</param>
    public void GrowIfNeededIndices(int capacity, int subMesh = 0) {
        if (capacity > SubMeshIndices[subMesh].Capacity) {
            SubMeshIndices[subMesh].Capacity = capacity;
        }
    }
    /// <summary>
    /// Set count of submeshes, where first SubMesh is SubMeshIndices[0]
    /// </summary>
    /// <param name="subMeshCount">Count of SubMeshes</param>
    public void SetSubmeshCount(int subMeshCount) {
        // Replaces all submesh lists with empty ones, so any submesh indices collected so far are
        // lost.
        SubMeshIndices.Clear();
        SubMeshIndices.Capacity = subMeshCount;
        numSubmeshes = subMeshCount;
        for (int i = 0; i < subMeshCount; i++) {
            SubMeshIndices.Add(new List<int>());
        }
    }
    /// <summary>
    /// Clear all data
    /// </summary>
    public void Clear() {
        Vertices.Clear();
        Indices.Clear();
        // Clears the submesh lists but keeps their number, so the submesh layout stays in place
        // for the next build.
        for (int i = 0; i < numSubmeshes; i++) {
            SubMeshIndices[i].Clear();
        }
        Normals.Clear();
        Tangents.Clear();
        UVs.Clear();
        UVs2.Clear();
        UVs3.Clear();
        Colors.Clear();
    }
    /// <summary>
    /// Clears and set lists capacity to 0
    /// </summary>
    public void Dispose() {
        Clear();
        Vertices.Capacity = 0;
        Indices.Capacity = 0;
        // Clear left the submesh lists in place, so they are dropped before the capacity goes to 0
        // (lower than the count throws), and the builder goes back to the single Indices list.
        SubMeshIndices.Clear();
        numSubmeshes = 0;
        SubMeshIndices.Capacity = 0;
        Normals.Capacity = 0;
        Tangents.Capacity = 0;
        UVs.Capacity = 0;
        UVs2.Capacity = 0;
        UVs3.Capacity = 0;
        Colors.Capacity = 0;
    }
}
