// Stand-in for the engine's Mesh and MeshFilter (UnityEngine): vertex/index arrays, submeshes and bounds as data (vertices fewer than the indices use are refused).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology
    {
        /// <summary>
        /// Only Triangles exists here; the engine's MeshTopology also has Quads, Lines, LineStrip
        /// and Points.
        /// </summary>
        Triangles = 0
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector4[] tans = new Vector4[0];
        Color32[] cols = new Color32[0];
        readonly Vector2[][] uvs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
        readonly List<int[]> subIndices = new List<int[]> { new int[0] };
        readonly List<MeshTopology> subTopology = new List<MeshTopology> { MeshTopology.Triangles };
        internal MeshFilter owner;

        public Bounds bounds { get; set; }
        public int vertexCount { get { return verts.Length; } }

        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set { SetVertexArray(value ?? new Vector3[0]); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])norms.Clone(); }
            set { if (Fits(value, "normals")) norms = (Vector3[])value.Clone(); }
        }

        public Vector4[] tangents
        {
            get { return (Vector4[])tans.Clone(); }
            set { if (Fits(value, "tangents")) tans = (Vector4[])value.Clone(); }
        }

        public Color32[] colors32
        {
            get { return (Color32[])cols.Clone(); }
            set { if (Fits(value, "colors32")) cols = (Color32[])value.Clone(); }
        }

        public Vector2[] uv { get { return GetUV(0); } set { SetUV(0, value); } }

        // All triangle indices of every submesh; setting makes a single submesh.
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                for (int i = 0; i < subIndices.Count; i++)
                {
                    if (subTopology[i] == MeshTopology.Triangles)
                    {
                        all.AddRange(subIndices[i]);
                    }
                }
                return all.ToArray();
            }
            set
            {
                subMeshCount = 1;
                SetIndices(value ?? new int[0], MeshTopology.Triangles, 0);
            }
        }

        public int subMeshCount
        {
            get { return subIndices.Count; }
            set
            {
                int count = Math.Max(value, 1);
                while (subIndices.Count > count)
                {
                    subIndices.RemoveAt(subIndices.Count - 1);
                    subTopology.RemoveAt(subTopology.Count - 1);
                }
                while (subIndices.Count < count)
                {
                    subIndices.Add(new int[0]);
                    subTopology.Add(MeshTopology.Triangles);
                }
            }
        }

        public void SetVertices(List<Vector3> inVertices) { SetVertexArray(inVertices.ToArray()); }
        public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }
        public void SetTangents(List<Vector4> inTangents) { tangents = inTangents.ToArray(); }
        public void SetColors(List<Color32> inColors) { colors32 = inColors.ToArray(); }
        public void SetUVs(int channel, List<Vector2> uvs) { SetUV(channel, uvs.ToArray()); }
        public void SetTriangles(List<int> triangles, int submesh) { SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh); }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (submesh < 0 || submesh >= subIndices.Count)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            // Unlike the engine, the index count is not checked against the topology. A Triangles
            // submesh whose length is not a multiple of 3 is stored without the engine's error.
            foreach (int index in indices)
            {
                if (index < 0 || index >= verts.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
            }
            subIndices[submesh] = (int[])indices.Clone();
            subTopology[submesh] = topology;
            RecalculateBounds();
        }


        public void RecalculateBounds()
        {
            if (verts.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            var b = new Bounds(verts[0], Vector3.zero);
            for (int i = 1; i < verts.Length; i++)
            {
                b.Encapsulate(verts[i]);
            }
            bounds = b;
        }

        public void Clear()
        {
            verts = new Vector3[0];
            norms = new Vector3[0];
            tans = new Vector4[0];
            cols = new Color32[0];
            for (int i = 0; i < uvs.Length; i++)
            {
                uvs[i] = new Vector2[0];
            }
            for (int i = 0; i < subIndices.Count; i++)
            {
                subIndices[i] = new int[0];
            }
            bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        // The data stays readable here; nothing is uploaded anywhere.
        public void UploadMeshData(bool markNoLongerReadable)
        {
        }

        internal Mesh Copy()
        {
            var m = new Mesh();
            m.name = name + " Instance";
            m.verts = verts;
            m.norms = norms;
            m.tans = tans;
            m.cols = cols;
            Array.Copy(uvs, m.uvs, uvs.Length);
            m.subMeshCount = subIndices.Count;
            for (int i = 0; i < subIndices.Count; i++)
            {
                m.subIndices[i] = subIndices[i];
                m.subTopology[i] = subTopology[i];
            }
            m.bounds = bounds;
            return m;
        }

        Vector2[] GetUV(int channel) { return (Vector2[])uvs[channel].Clone(); }

        void SetUV(int channel, Vector2[] value)
        {
            if (Fits(value, "uv"))
            {
                uvs[channel] = (Vector2[])value.Clone();
            }
        }

        bool Fits(Array value, string what)
        {
            if (value == null || value.Length == 0 || value.Length == verts.Length)
            {
                return value != null;
            }
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }

        // A new vertex count resizes the other vertex channels, as the engine does; fewer vertices
        // than the indices refer to are refused.
        void SetVertexArray(Vector3[] value)
        {
            foreach (int[] indices in subIndices)
            {
                if (Array.Exists(indices, index => index >= value.Length))
                {
                    Debug.LogError("Mesh: " + value.Length + " vertices are fewer than its indices use; the vertices are not set.");
                    return;
                }
            }
            verts = (Vector3[])value.Clone();
            int n = verts.Length;
            if (norms.Length != 0 && norms.Length != n) Array.Resize(ref norms, n);
            if (tans.Length != 0 && tans.Length != n) Array.Resize(ref tans, n);
            if (cols.Length != 0 && cols.Length != n) Array.Resize(ref cols, n);
            for (int i = 0; i < uvs.Length; i++)
            {
                if (uvs[i].Length != 0 && uvs[i].Length != n) Array.Resize(ref uvs[i], n);
            }
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // Like the engine: the first read makes this filter's own copy of a shared mesh (or a new empty one).
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null)
                {
                    sharedMesh = new Mesh();
                    sharedMesh.owner = this;
                }
                else if (sharedMesh.owner != this)
                {
                    var copy = sharedMesh.Copy();
                    copy.owner = this;
                    sharedMesh = copy;
                }
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                if (value != null && value.owner == null)
                {
                    value.owner = this;
                }
            }
        }
    }
}
