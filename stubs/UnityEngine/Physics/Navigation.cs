// Part of the plain stand-in of the Unity engine: navigation. The navmesh covers everywhere: an agent walks straight to its destination.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The navmesh counts as covering all space, so queries hand back their input and agents walk
    /// in straight lines.
    /// </summary>
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public sealed class NavMeshPath { }

    public struct NavMeshHit
    {
        internal Vector3 m_Position;

        public Vector3 position { get { return m_Position; } }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Always true at the source point, ignoring maxDistance and areaMask, where Unity returns
        /// false when no navmesh lies within range.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { m_Position = sourcePosition };
            return true;
        }

        /// <summary>
        /// Gives the source point itself rather than the nearest navmesh edge.
        /// </summary>
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { m_Position = sourcePosition };
            return true;
        }
    }

    public sealed class NavMeshObstacle : Behaviour
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public Vector3 size { get; set; } = Vector3.one;
    }

    public sealed class NavMeshAgent : Behaviour
    {
        [NonSerialized] bool m_HasPath, m_Stopped;
        [NonSerialized] Vector3 m_Destination;
        [NonSerialized] float m_Remaining;

        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public int avoidancePriority { get; set; } = 50;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        [field: NonSerialized] public Vector3 velocity { get; set; }

        public Vector3 destination { get { return m_HasPath ? m_Destination : transform.position; } set { SetDestination(value); } }
        public float remainingDistance { get { return m_HasPath ? m_Remaining : 0f; } }
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            m_Destination = target;
            m_HasPath = true;
            m_Remaining = Vector3.Distance(transform.position, target);
            return true;
        }

        /// <summary>
        /// Leaves path untouched, unlike Unity, which fills it.
        /// </summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) { return isActiveAndEnabled; }

        public void Stop() { m_Stopped = true; }
        public void Resume() { m_Stopped = false; }
        public void ResetPath() { m_HasPath = false; }

        // Each frame: straight toward the destination at speed, not past it, halting within the stopping distance.
        internal override void EngineUpdate()
        {
            if (!enabled) return;
            velocity = Vector3.zero;
            if (!m_HasPath) return;
            Vector3 to = m_Destination - transform.position, dir = to.normalized;
            m_Remaining = to.magnitude;
            if (m_Stopped || m_Remaining <= stoppingDistance) return;
            float step = Math.Min(speed * Time.deltaTime, m_Remaining);
            velocity = dir * speed;
            m_Remaining -= step;
            if (updatePosition) transform.position = m_Remaining <= 0f ? m_Destination : transform.position + dir * step;
            Vector3 flat = new Vector3(to.x, 0f, to.z);
            if (updateRotation && flat.sqrMagnitude > 1E-8f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
