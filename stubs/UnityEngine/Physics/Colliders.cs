// Stand-in for the engine's Collider, BoxCollider and MeshCollider (UnityEngine): world shapes for raycasts and AABB bounds.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
        public Bounds bounds => WorldBounds();

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = ray.direction.normalized;
            return enabled && dir.sqrMagnitude > 0f && RaycastShape(ray.origin, dir, maxDistance, out hitInfo);
        }

        /// <summary>
        /// Unity computes real shapes for its sphere, capsule and other colliders. In this stub, a
        /// Collider subclass that does not override these two methods gets zero-size bounds at its
        /// transform's position and is never hit by a ray.
        /// </summary>
        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        // dir is normalised; like the engine, a ray starting inside a box does not hit it.
        internal virtual bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            return false;
        }

        // World AABB of a local box given by its corners.
        internal Bounds LocalBoxToWorld(Vector3 min, Vector3 max)
        {
            Bounds result = new Bounds(transform.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                result.Encapsulate(transform.TransformPoint(corner));
            }
            return result;
        }

        // The ray in local space: same parameter t as the world ray (the map is affine).
        internal void LocalRay(Vector3 origin, Vector3 dir, out Vector3 localOrigin, out Vector3 localDir)
        {
            localOrigin = transform.InverseTransformPoint(origin);
            localDir = transform.InverseTransformPoint(origin + dir) - localOrigin;
        }

        internal RaycastHit MakeHit(Vector3 origin, Vector3 dir, float t, Vector3 normal, Vector2 uv)
        {
            RaycastHit hit = new RaycastHit();
            hit.m_Collider = this;
            hit.m_UV = uv;
            hit.distance = t;
            hit.point = origin + dir * t;
            hit.normal = normal;
            return hit;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            return LocalBoxToWorld(center - size * 0.5f, center + size * 0.5f);
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 o, d;
            LocalRay(origin, dir, out o, out d);
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float s = t1;
                    t1 = t2;
                    t2 = s;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    axis = i;
                }
                tExit = Math.Min(tExit, t2);
            }
            if (axis < 0 || tEnter > tExit || tEnter < 0f || tEnter > maxDistance)
            {
                return false;
            }
            Vector3 localNormal = Vector3.zero;
            localNormal[axis] = d[axis] > 0f ? -1f : 1f;
            Vector3 normal = transform.TransformDirection(localNormal);
            if (Vector3.Dot(normal, dir) > 0f)
            {
                normal = -normal; // mirrored scale
            }
            hit = MakeHit(origin, dir, tEnter, normal, Vector2.zero);
            return true;
        }
    }

    // Like the engine, the mesh is baked when sharedMesh is assigned (reassign to pick up later edits);
    // only front faces are hit.
    public class MeshCollider : Collider
    {
        /// <summary>
        /// Unity's MeshCollider has a convex property. This stub has none and always tests the
        /// individual triangles of the baked mesh.
        /// </summary>
        Mesh mesh;
        Vector3[] bakedVertices;
        int[] bakedTriangles;
        Vector2[] bakedUV;
        Vector3 bakedMin, bakedMax;

        public Mesh sharedMesh
        {
            get { return mesh; }
            set
            {
                mesh = value;
                Bake();
            }
        }

        void Bake()
        {
            bakedVertices = null;
            bakedTriangles = null;
            bakedUV = null;
            if (mesh == null)
            {
                return;
            }
            bakedVertices = mesh.vertices ?? new Vector3[0];
            bakedTriangles = mesh.triangles ?? new int[0];
            bakedUV = mesh.uv;
            bakedMin = bakedMax = bakedVertices.Length > 0 ? bakedVertices[0] : Vector3.zero;
            foreach (Vector3 v in bakedVertices)
            {
                bakedMin = Vector3.Min(bakedMin, v);
                bakedMax = Vector3.Max(bakedMax, v);
            }
        }

        internal override Bounds WorldBounds()
        {
            return bakedVertices == null ? base.WorldBounds() : LocalBoxToWorld(bakedMin, bakedMax);
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            if (bakedVertices == null)
            {
                return false;
            }
            Vector3 o, d;
            LocalRay(origin, dir, out o, out d);
            Vector3 scale = transform.lossyScale;
            bool mirrored = scale.x * scale.y * scale.z < 0f;
            float best = maxDistance;
            int bestTri = -1;
            float bestU = 0f, bestV = 0f;
            for (int i = 0; i + 2 < bakedTriangles.Length; i += 3)
            {
                Vector3 p0 = bakedVertices[bakedTriangles[i]];
                Vector3 e1 = bakedVertices[bakedTriangles[i + 1]] - p0;
                Vector3 e2 = bakedVertices[bakedTriangles[i + 2]] - p0;
                // Moeller-Trumbore; det = -dot(d, e1 x e2) > 0 for a front face (clockwise seen from the ray)
                Vector3 pv = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, pv);
                if (mirrored ? det >= 0f : det <= 0f)
                {
                    continue;
                }
                Vector3 tv = o - p0;
                float u = Vector3.Dot(tv, pv) / det;
                if (u < 0f || u > 1f)
                {
                    continue;
                }
                Vector3 qv = Vector3.Cross(tv, e1);
                float v = Vector3.Dot(d, qv) / det;
                if (v < 0f || u + v > 1f)
                {
                    continue;
                }
                float t = Vector3.Dot(e2, qv) / det;
                if (t >= 0f && t <= best)
                {
                    best = t;
                    bestTri = i;
                    bestU = u;
                    bestV = v;
                }
            }
            if (bestTri < 0)
            {
                return false;
            }
            int i0 = bakedTriangles[bestTri], i1 = bakedTriangles[bestTri + 1], i2 = bakedTriangles[bestTri + 2];
            Vector3 w0 = transform.TransformPoint(bakedVertices[i0]);
            Vector3 normal = Vector3.Cross(transform.TransformPoint(bakedVertices[i1]) - w0, transform.TransformPoint(bakedVertices[i2]) - w0).normalized;
            if (Vector3.Dot(normal, dir) > 0f)
            {
                normal = -normal;
            }
            Vector2 uv = Vector2.zero;
            if (bakedUV != null && bakedUV.Length == bakedVertices.Length)
            {
                uv = bakedUV[i0] * (1f - bestU - bestV) + bakedUV[i1] * bestU + bakedUV[i2] * bestV;
            }
            hit = MakeHit(origin, dir, best, normal, uv);
            return true;
        }
    }
}
