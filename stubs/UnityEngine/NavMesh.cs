// Stand-in for the Unity engine: NavMeshAgent (straight-line steering), NavMeshPath and NavMeshObstacle (values only). Written from the callers in src and Unity's documented behaviour.
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }
    public enum NavMeshObstacleShape { Capsule = 0, Box = 1 }

    // A path is the straight line from where it was calculated to its target.
    public sealed class NavMeshPath
    {
        internal Vector3[] points = new Vector3[0];
        public Vector3[] corners { get { return (Vector3[])points.Clone(); } }
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() { points = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
        public int GetCornersNonAlloc(Vector3[] results)
        {
            int n = Mathf.Min(results.Length, points.Length);
            for (int i = 0; i < n; i++) results[i] = points[i];
            return n;
        }
    }

    // Moves straight towards its destination each frame (after Update), on the XZ plane with the height
    // interpolated towards the destination's. pathPending is true from SetDestination/SetPath until the
    // next navigation step, which then starts moving. Without a script's velocity the agent goes at speed
    // (slowing down near the end when autoBraking) and stops within stoppingDistance; a velocity written
    // by a script moves it for that frame instead (never past the destination). With updateRotation it
    // turns towards its motion at angularSpeed.
    public class NavMeshAgent : Behaviour
    {
        Vector3 target, currentVelocity, scriptVelocity;
        bool hasTarget, pending, velocityWritten;

        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public float height = 2f;
        public float baseOffset;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public bool autoBraking = true;
        public bool autoRepath = true;
        public bool autoTraverseOffMeshLink = true;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public int avoidancePriority = 50;
        public int areaMask = -1;
        public bool isStopped;

        public Vector3 destination { get { return hasTarget ? target : transform.position; } set { SetDestination(value); } }
        public bool pathPending { get { return pending; } }
        public bool hasPath { get { return hasTarget && !pending; } }
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public bool isPathStale { get { return false; } }
        public NavMeshPathStatus pathStatus { get { return hasTarget ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid; } }
        public Vector3 steeringTarget { get { return destination; } }
        public Vector3 nextPosition { get { return transform.position; } set { } }
        // Distance left to the destination on the XZ plane; 0 without a path.
        public float remainingDistance { get { return hasTarget ? Flat(target - transform.position).magnitude : 0f; } }
        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath();
                if (hasTarget) { p.points = new[] { transform.position, target }; p.status = NavMeshPathStatus.PathComplete; }
                return p;
            }
            set { SetPath(value); }
        }

        // The agent's actual velocity; writing it moves the agent by that velocity in this frame.
        public Vector3 velocity
        {
            get { return velocityWritten ? scriptVelocity : currentVelocity; }
            set { scriptVelocity = value; velocityWritten = true; }
        }
        // Towards the destination on the XZ plane at speed (braking near the end when autoBraking); zero while
        // the path is pending, when stopped, or within stoppingDistance.
        public Vector3 desiredVelocity
        {
            get
            {
                if (!hasTarget || pending || isStopped || !isActiveAndEnabled) return Vector3.zero;
                Vector3 to = Flat(target - transform.position);
                float d = to.magnitude;
                if (d <= stoppingDistance || d < 1e-4f) return Vector3.zero;
                float v = speed;
                if (autoBraking) v = Mathf.Min(v, Mathf.Sqrt(2f * Mathf.Max(0.01f, acceleration) * d));
                return to / d * v;
            }
        }

        public bool SetDestination(Vector3 position)
        {
            if (!isActiveAndEnabled) return false;
            target = position; hasTarget = true; pending = true;
            return true;
        }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (path == null) return false;
            path.points = new[] { transform.position, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
        public bool SetPath(NavMeshPath path)
        {
            if (!isActiveAndEnabled || path == null || path.points.Length == 0 || path.status == NavMeshPathStatus.PathInvalid) { ResetPath(); return false; }
            target = path.points[path.points.Length - 1]; hasTarget = true; pending = true;
            return true;
        }
        public void ResetPath() { hasTarget = false; pending = false; }
        public void Stop() { isStopped = true; }
        public void Stop(bool stopUpdates) { isStopped = true; }
        public void Resume() { isStopped = false; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; ResetPath(); currentVelocity = Vector3.zero; return true; }
        public void Move(Vector3 offset) { transform.position += offset; }

        static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0f, v.z); }

        internal void Step(float dt)
        {
            if (!enabled) { hasTarget = pending = velocityWritten = false; currentVelocity = Vector3.zero; return; }
            bool written = velocityWritten;
            Vector3 v = written ? scriptVelocity : (pending ? Vector3.zero : desiredVelocity);
            velocityWritten = false;
            pending = false;
            if (written && isStopped) v = Vector3.zero;
            currentVelocity = v;
            if (dt <= 0f || v.sqrMagnitude < 1e-12f) return;
            var tf = transform;
            Vector3 pos = tf.position, move = v * dt, flatMove = Flat(move);
            if (hasTarget)
            {
                Vector3 to = Flat(target - pos);
                float left = to.magnitude, ahead = left > 1e-6f ? Vector3.Dot(flatMove, to / left) : 0f;
                if (ahead >= left && left > 1e-6f) { flatMove = to; move = new Vector3(to.x, 0f, to.z); }
                if (left > 1e-6f) move.y += (target.y - pos.y) * Mathf.Clamp01(Mathf.Max(0f, ahead) / left);
            }
            if (updatePosition) tf.position = pos + move;
            if (updateRotation && flatMove.sqrMagnitude > 1e-10f)
            {
                float want = Mathf.Atan2(flatMove.x, flatMove.z) * Mathf.Rad2Deg;
                float turn = Mathf.Clamp(Mathf.DeltaAngle(tf.eulerAngles.y, want), -angularSpeed * dt, angularSpeed * dt);
                tf.rotation = Quaternion.AngleAxis(turn, Vector3.up) * tf.rotation;
            }
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public bool carving;
        public bool carveOnlyStationary = true;
        public float carvingMoveThreshold = 0.1f;
        public float carvingTimeToStationary = 0.5f;
        public NavMeshObstacleShape shape = NavMeshObstacleShape.Capsule;
        public Vector3 velocity;
    }

    internal static class NavMeshSystem
    {
        internal static void Register() { Engine.AddSystem(200, Step); }
        static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var a in Engine.Live<NavMeshAgent>().ToList()) if (Object.IsAlive(a)) a.Step(dt);
        }
    }
}
