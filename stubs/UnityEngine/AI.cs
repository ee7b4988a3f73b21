// Stand-in for Unity's navigation (UnityEngine.AI), plain: there is no baked mesh, the mesh is the flat
// plane an agent stands on, every path is the straight line to the target on that plane, ending where
// the level's floor ends (as a mesh baked from it would), and an agent with a destination moves
// straight at its speed each frame while it is enabled, active and not stopped.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] points = new Vector3[0];

        public Vector3[] corners { get { return (Vector3[])points.Clone(); } }
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathComplete;
        public void ClearCorners() { points = new Vector3[0]; }
    }

    public class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();

        [NonSerialized] bool hasRoute;
        [NonSerialized] Vector3 target;
        [NonSerialized] Vector3 currentVelocity;

        static NavMeshAgent()
        {
            Host.FrameStarted += MoveAll;
            Host.HostReset += agents.Clear;
        }

        public NavMeshAgent() { agents.Add(this); }

        public float speed { get; set; } = 3.5f;
        /// <summary>Degrees a second that the agent turns toward where it moves; 0 leaves its rotation alone.</summary>
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public int avoidancePriority { get; set; } = 50;
        public bool isStopped { get; set; }

        /// <summary>Every enabled agent on an active object stands on the (unbounded) mesh.</summary>
        public bool isOnNavMesh { get { return Live; } }
        public bool pathPending { get { return false; } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
        public Vector3 velocity { get { return Live && hasRoute && !isStopped ? currentVelocity : Vector3.zero; } }
        public Vector3 destination { get { return hasRoute ? target : transform.position; } set { SetDestination(value); } }
        public Vector3 steeringTarget { get { return destination; } }
        public Vector3 pathEndPosition { get { return destination; } }
        public float remainingDistance { get { return hasRoute ? Vector3.Distance(transform.position, target) : 0f; } }

        /// <summary>The agent's path: from where it stands to its destination, none without one.</summary>
        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath();
                if (hasRoute) p.points = new[] { transform.position, target };
                return p;
            }
        }

        bool Live { get { return !destroyed && gameObject != null && !gameObject.isAsset && isActiveAndEnabled; } }

        public bool SetDestination(Vector3 target)
        {
            if (!Live)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            Vector3 flat = new Vector3(target.x, transform.position.y, target.z);
            // The AI asks for the same destination several times a frame; whether the floor reaches
            // there is known from the last time it asked for that point.
            if (flat != askedTarget) { askedTarget = flat; askedTargetFloored = Floored(flat); }
            this.target = askedTargetFloored ? flat : FloorEnd(transform.position, flat);
            hasRoute = true;
            return true;
        }

        Vector3 askedTarget = new Vector3(float.NaN, 0f, 0f);
        bool askedTargetFloored;

        /// <summary>
        /// The end of the straight path from start toward target on the floor: the target if there is
        /// floor under it, else the last point of the line that still has floor under it. An agent with
        /// no floor under it at all stands on the unbounded plane.
        /// </summary>
        static Vector3 FloorEnd(Vector3 start, Vector3 target)
        {
            if (!Floored(start) || Floored(target)) return target;
            Vector3 near = start, far = target;
            for (int i = 0; i < 12; i++)
            {
                Vector3 middle = (near + far) / 2f;
                if (Floored(middle)) near = middle; else far = middle;
            }
            // An agent already at the edge stays where it stands.
            return Vector3.Distance(near, start) < 0.1f ? start : near;
        }

        /// <summary>Whether a collider of the Default layer, where a level's floor lies, is within a unit and a half below the point.</summary>
        static bool Floored(Vector3 point)
        {
            return Physics.Raycast(point + Vector3.up, Vector3.down, 2.5f, 1 << 0);
        }

        void ResetPath() { hasRoute = false; currentVelocity = Vector3.zero; }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.ClearCorners();
            if (!Live)
            {
                Debug.LogError("\"CalculatePath\" can only be called on an active agent that has been placed on a NavMesh.");
                path.status = NavMeshPathStatus.PathInvalid;
                return false;
            }
            path.points = new[] { transform.position, FloorEnd(transform.position, new Vector3(targetPosition.x, transform.position.y, targetPosition.z)) };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        /// <summary>
        /// Walks maxDistance along the path: answers false with the point reached when the path is
        /// longer, else true with its end.
        /// </summary>
        public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
        {
            Vector3 from = transform.position, to = destination;
            float length = Vector3.Distance(from, to);
            if (length > maxDistance)
            {
                hit = new NavMeshHit { position = from + (to - from) / length * maxDistance, distance = maxDistance, hit = false };
                return false;
            }
            hit = new NavMeshHit { position = to, distance = length, hit = true };
            return true;
        }

        /// <summary>One frame of every agent: a step of speed * deltaTime toward the destination, stopping within stoppingDistance.</summary>
        static void MoveAll()
        {
            agents.RemoveAll(a => a.destroyed);
            foreach (NavMeshAgent a in agents.ToArray())
            {
                a.currentVelocity = Vector3.zero;
                if (a.gameObject == null || a.gameObject.isAsset) continue;
                if (!a.isActiveAndEnabled) { a.hasRoute = false; continue; }
                if (!a.hasRoute || a.isStopped) continue;
                Vector3 to = a.target - a.transform.position;
                float distance = to.magnitude;
                if (distance < 1e-4f) { a.hasRoute = false; continue; }
                if (distance <= a.stoppingDistance) continue;
                float dt = Time.deltaTime;
                if (dt <= 0f) continue;
                Vector3 step = to / distance * Mathf.Min(a.speed * dt, distance);
                a.transform.position += step;
                a.currentVelocity = step / dt;
                Vector3 flat = new Vector3(step.x, 0f, step.z);
                if (a.angularSpeed > 0f && flat.sqrMagnitude > 1e-8f)
                    a.transform.rotation = Quaternion.RotateTowards(a.transform.rotation, Quaternion.LookRotation(flat), a.angularSpeed * dt);
            }
        }
    }
}
