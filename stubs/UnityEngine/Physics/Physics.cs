// Stand-in for the engine's Physics, RaycastHit and Collision (UnityEngine): raycasts against collider shapes, a fixed step that moves rigidbodies and sends trigger/collision messages; no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// This class offers only gravity, Raycast and RaycastAll; Unity's other queries, such as
    /// SphereCast and OverlapSphere, are absent.
    /// </summary>
    public class Physics
    {
        const int DefaultRaycastLayers = -5; // every layer but "Ignore Raycast" (2)

        static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);
        static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();

        public static Vector3 gravity { get; set; } = defaultGravity;

        /// <summary>
        /// Unlike Unity, there is no QueryTriggerInteraction argument, and trigger colliders are
        /// hit like any other. This matches Unity's default setting, where queries hit triggers.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit hit in Cast(origin, direction, maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f)
            {
                return hits;
            }
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0
                    && collider.RaycastShape(origin, dir, maxDistance, out hit))
                {
                    hits.Add(hit);
                }
            }
            return hits;
        }

        // ---- Called by EngineHost once per fixed step (after FixedUpdate) ----

        internal static void FixedStepInternal()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.StepInternal(dt);
            }
            UpdateContacts();
        }

        internal static void ResetInternal()
        {
            gravity = defaultGravity;
            contacts = new Dictionary<(int, int), Contact>();
        }

        class Contact
        {
            public Collider a;
            public Collider b;
            public bool trigger;
        }

        // Pairs overlap when their world AABBs do. As in the engine: trigger messages need a rigidbody on
        // either side, collision messages a non-kinematic one; colliders of one rigidbody never pair up;
        // no exit message for a collider that was disabled or destroyed.
        static void UpdateContacts()
        {
            List<Collider> colliders = new List<Collider>();
            List<Rigidbody> bodies = new List<Rigidbody>();
            List<Bounds> boxes = new List<Bounds>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider.enabled)
                {
                    colliders.Add(collider);
                    bodies.Add(collider.attachedRigidbody);
                    boxes.Add(collider.bounds);
                }
            }

            Dictionary<(int, int), Contact> now = new Dictionary<(int, int), Contact>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || (ra != null && ra == rb))
                    {
                        continue;
                    }
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    if (!trigger && !IsDynamic(ra) && !IsDynamic(rb))
                    {
                        continue;
                    }
                    // The box test is looser than Unity's shape test. Two spheres whose boxes meet
                    // only at a corner get Enter and Stay messages here, although their surfaces
                    // never touch.
                    if (!Overlaps(boxes[i], boxes[j]))
                    {
                        continue;
                    }
                    int ia = colliders[i].GetInstanceID(), ib = colliders[j].GetInstanceID();
                    now[ia < ib ? (ia, ib) : (ib, ia)] = new Contact { a = colliders[i], b = colliders[j], trigger = trigger };
                }
            }

            Dictionary<(int, int), Contact> previous = contacts;
            contacts = now;
            foreach (KeyValuePair<(int, int), Contact> pair in now)
            {
                Contact old;
                bool stays = previous.TryGetValue(pair.Key, out old) && old.trigger == pair.Value.trigger;
                Notify(pair.Value, stays ? "Stay" : "Enter");
            }
            foreach (KeyValuePair<(int, int), Contact> pair in previous)
            {
                Contact c = pair.Value;
                Contact current;
                if (now.TryGetValue(pair.Key, out current) && current.trigger == c.trigger)
                {
                    continue;
                }
                if (IsLive(c.a) && IsLive(c.b))
                {
                    Notify(c, "Exit");
                }
            }
        }

        static void Notify(Contact c, string phase)
        {
            if (c.trigger)
            {
                Send(c.a, "OnTrigger" + phase, c.b);
                Send(c.b, "OnTrigger" + phase, c.a);
            }
            else
            {
                Send(c.a, "OnCollision" + phase, MakeCollision(c.a, c.b, phase));
                Send(c.b, "OnCollision" + phase, MakeCollision(c.b, c.a, phase));
            }
        }

        static void Send(Collider self, string message, object argument)
        {
            if (self == null)
            {
                return; // destroyed by an earlier message of this step
            }
            GameObject target = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            target.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != target)
            {
                body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        // relativeVelocity is the other body's velocity relative to this one; impulse is that of a fully
        // inelastic hit (reduced mass times relative velocity), zero on exit.
        static Collision MakeCollision(Collider self, Collider other, string phase)
        {
            Rigidbody selfBody = self == null ? null : self.attachedRigidbody;
            Rigidbody otherBody = other == null ? null : other.attachedRigidbody;
            Vector3 relative = VelocityOf(otherBody) - VelocityOf(selfBody);
            float ma = IsDynamic(selfBody) ? selfBody.mass : float.PositiveInfinity;
            float mb = IsDynamic(otherBody) ? otherBody.mass : float.PositiveInfinity;
            float reduced = float.IsPositiveInfinity(ma) ? mb : float.IsPositiveInfinity(mb) ? ma : ma * mb / (ma + mb);
            if (float.IsInfinity(reduced) || phase == "Exit")
            {
                reduced = 0f;
            }
            return new Collision(other, otherBody, relative, relative * reduced);
        }

        static Vector3 VelocityOf(Rigidbody body)
        {
            return body == null ? Vector3.zero : body.velocity;
        }

        static bool IsDynamic(Rigidbody body)
        {
            return body != null && !body.isKinematic;
        }

        static bool IsLive(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        static bool Overlaps(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && bmin.x <= amax.x
                && amin.y <= bmax.y && bmin.y <= amax.y
                && amin.z <= bmax.z && bmin.z <= amax.z;
        }
    }

    /// <summary>
    /// Unlike Unity's RaycastHit, this struct has no rigidbody, transform or triangleIndex.
    /// </summary>
    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector2 m_UV;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Vector2 textureCoord => m_UV;
    }

    /// <summary>
    /// Unlike Unity's Collision, this class has no contact points, GetContact or transform. It has
    /// only the other collider, its rigidbody, the relative velocity, the impulse and gameObject.
    /// </summary>
    public class Collision
    {
        internal Collision(Collider collider, Rigidbody rigidbody, Vector3 relativeVelocity, Vector3 impulse)
        {
            this.collider = collider;
            this.rigidbody = rigidbody;
            this.relativeVelocity = relativeVelocity;
            this.impulse = impulse;
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public Vector3 relativeVelocity { get; }
        public Vector3 impulse { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null;
    }

    // Quaternion helpers on the raw components, shared by Rigidbody and Camera.
    internal static class PhysicsMath
    {
        internal static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            // v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }

        internal static Vector3 InverseRotate(Quaternion q, Vector3 v)
        {
            Quaternion c = q;
            c.x = -q.x;
            c.y = -q.y;
            c.z = -q.z;
            return Rotate(c, v);
        }

        // rotation turned by angularVelocity (rad/s, world axes) for dt seconds
        internal static Quaternion Integrate(Quaternion q, Vector3 angularVelocity, float dt)
        {
            float speed = angularVelocity.magnitude;
            if (speed == 0f || dt == 0f)
            {
                return q;
            }
            float half = speed * dt * 0.5f;
            Vector3 axis = angularVelocity / speed * (float)Math.Sin(half);
            float w = (float)Math.Cos(half);
            Quaternion r = q;
            r.x = w * q.x + axis.x * q.w + axis.y * q.z - axis.z * q.y;
            r.y = w * q.y - axis.x * q.z + axis.y * q.w + axis.z * q.x;
            r.z = w * q.z + axis.x * q.y - axis.y * q.x + axis.z * q.w;
            r.w = w * q.w - axis.x * q.x - axis.y * q.y - axis.z * q.z;
            float n = (float)Math.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
            r.x /= n;
            r.y /= n;
            r.z /= n;
            r.w /= n;
            return r;
        }
    }
}
