// Stand-in for the engine's Rigidbody, RigidbodyConstraints and ForceMode (UnityEngine): keeps velocities, gathers forces and moves its transform each fixed step; no contacts.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    /// <summary>
    /// This enum lacks Unity's combined FreezePosition (14) and FreezeAll (126) members, so callers
    /// must combine the single flags with a bitwise OR instead.
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112
    }

    // Torque acts on a unit inertia per unit mass (no inertia tensor); the centre of mass is the
    // transform's position.
    public class Rigidbody : Component
    {
        Vector3 m_Velocity;
        Vector3 m_AngularVelocity;
        Vector3 force;          // N, applied over the step
        Vector3 impulse;        // N*s, applied at once
        Vector3 torque;
        Vector3 angularImpulse;
        bool sleeping;
        bool hasMoveTarget;
        Vector3 moveTarget;

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set
            {
                m_Velocity = value;
                sleeping = false;
            }
        }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set
            {
                m_AngularVelocity = value;
                sleeping = false;
            }
        }

        /// <summary>
        /// Setting position writes the transform at once, whereas in Unity the transform follows
        /// only after the next physics step.
        /// </summary>
        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: this.force += force; break;
                case ForceMode.Acceleration: this.force += force * mass; break;
                case ForceMode.Impulse: impulse += force; break;
                case ForceMode.VelocityChange: impulse += force * mass; break;
            }
            sleeping = false;
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: this.torque += torque; break;
                case ForceMode.Acceleration: this.torque += torque * mass; break;
                case ForceMode.Impulse: angularImpulse += torque; break;
                case ForceMode.VelocityChange: angularImpulse += torque * mass; break;
            }
            sleeping = false;
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddTorque(new Vector3(x, y, z), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        // Applied in the next fixed step, as in the engine.
        public void MovePosition(Vector3 position)
        {
            moveTarget = position;
            hasMoveTarget = true;
        }

        /// <summary>
        /// Nothing here ever sets sleeping to true, so this returns false for every body, and there
        /// is no Sleep method. Unity, by contrast, puts a body that has come to rest to sleep.
        /// </summary>
        public bool IsSleeping()
        {
            return sleeping;
        }


        public void WakeUp()
        {
            sleeping = false;
        }

        internal void StepInternal(float dt)
        {
            if (hasMoveTarget)
            {
                hasMoveTarget = false;
                transform.position = moveTarget;
            }
            Vector3 f = force, j = impulse, tq = torque, aj = angularImpulse;
            force = impulse = torque = angularImpulse = Vector3.zero;
            if (isKinematic || sleeping)
            {
                return;
            }

            float m = mass > 0f ? mass : 1f;
            Vector3 v = m_Velocity + (f * dt + j) / m;
            if (useGravity)
            {
                v += Physics.gravity * dt;
            }
            Vector3 w = m_AngularVelocity + (tq * dt + aj) / m;
            v *= 1f / (1f + drag * dt);
            w *= 1f / (1f + angularDrag * dt);

            RigidbodyConstraints c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            if (w.magnitude > maxAngularVelocity)
            {
                w = w.normalized * maxAngularVelocity;
            }
            m_Velocity = v;
            m_AngularVelocity = w;

            if (v.sqrMagnitude > 0f)
            {
                transform.position = transform.position + v * dt;
            }
            if (w.sqrMagnitude > 0f)
            {
                transform.rotation = PhysicsMath.Integrate(transform.rotation, w, dt);
            }
        }
    }
}
