// Part of the plain stand-in of the Unity engine: the rigid body. Forces change its velocity by their mode; the physics step moves it (no gravity, no solver).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, forces and moves act on the spot instead of waiting for the next physics step.
    /// </summary>
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        [field: NonSerialized] public Vector3 velocity { get; set; }
        [field: NonSerialized] public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        /// <summary>
        /// Kept only: Integrate applies no gravity whatever this holds.
        /// </summary>
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        /// <summary>
        /// Defaults to the object's origin, where Unity derives it from the colliders until it is
        /// set.
        /// </summary>
        public Vector3 centerOfMass { get; set; }

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
        }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// Teleports at once, where Unity carries the body there during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        Vector3 Change(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        /// <summary>
        /// Velocity changes immediately, so it can be read back before any step, unlike Unity,
        /// which applies forces during the step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) velocity += Change(force, mode); }

        // Torque acts on a body of unit inertia.
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic) angularVelocity += Change(torque, mode); }

        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.TransformPoint(centerOfMass), force), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }

        // The force falls off linearly to zero at the radius (a radius of 0 reaches everywhere); the upwards
        // modifier lowers the point the force pushes from.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 d = transform.TransformPoint(centerOfMass) - explosionPosition;
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float f = explosionRadius > 0f ? explosionForce * (1f - dist / explosionRadius) : explosionForce;
            AddForce((d + Vector3.up * upwardsModifier).normalized * f, mode);
        }

        // One fixed step: drag, then the move by the velocities (frozen axes stay still).
        internal void Integrate(float dt)
        {
            if (isKinematic) return;
            RigidbodyConstraints c = constraints;
            Vector3 v = velocity * Math.Max(0f, 1f - drag * dt), w = angularVelocity * Math.Max(0f, 1f - angularDrag * dt);
            for (int i = 0; i < 3; i++)
            {
                if (((int)c & (2 << i)) != 0) v[i] = 0f;
                if (((int)c & (16 << i)) != 0) w[i] = 0f;
            }
            velocity = v; angularVelocity = w;
            transform.position += v * dt;
            if (w != Vector3.zero) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
        }
    }
}
