// Stand-in for UnityEngine.AI (engine module, see README): NavMesh, NavMeshHit, NavMeshAgent.
// The navigation mesh is the flat open plane y = 0; an agent walks straight toward
// its destination at its speed, moved each fixed step by Physics.StepWorld.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The point straight below/above on the plane, if it is within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            float d = Mathf.Abs(sourcePosition.y);
            if (d > maxDistance) { hit = new NavMeshHit { position = Vector3.positiveInfinity, distance = float.PositiveInfinity }; return false; }
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0f, sourcePosition.z), normal = Vector3.up, distance = d, mask = 1, hit = true };
            return true;
        }

        /// <summary>Traces along the mesh, as the engine does: both ends are mapped onto the plane and, the plane being open,
        /// the trace reaches its target (false). A source more than QueryHeight off the plane is on no mesh: the trace stops at once (true).</summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            if (Mathf.Abs(sourcePosition.y) > QueryHeight)
            {
                hit = new NavMeshHit { position = sourcePosition, distance = 0f, mask = 0, hit = true };
                return true;
            }
            Vector3 from = new Vector3(sourcePosition.x, 0f, sourcePosition.z), to = new Vector3(targetPosition.x, 0f, targetPosition.z);
            hit = new NavMeshHit { position = to, normal = Vector3.up, distance = (to - from).magnitude, mask = 1 };
            return false;
        }

        /// <summary>How far above or below the plane a point still maps onto the mesh (an agent's height).</summary>
        public const float QueryHeight = 2f;
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 m_Destination;
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; set; }
        public bool isOnNavMesh => isActiveAndEnabled;

        public Vector3 destination { get => hasPath ? m_Destination : transform.position; set => SetDestination(value); }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = new Vector3(target.x, 0f, target.z);
            hasPath = true;
            return true;
        }

        public void ResetPath() => hasPath = false;
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; return true; }

        Vector3 ToGo
        {
            get
            {
                Vector3 d = m_Destination - transform.position;
                d.y = 0f;
                return d;
            }
        }

        public float remainingDistance => hasPath ? ToGo.magnitude : 0f;

        /// <summary>Straight toward the destination at speed; zero when stopped or within stoppingDistance.</summary>
        public Vector3 desiredVelocity
        {
            get
            {
                if (!hasPath || isStopped) return Vector3.zero;
                Vector3 d = ToGo;
                float dist = d.magnitude;
                return dist <= Mathf.Max(stoppingDistance, 1e-3f) ? Vector3.zero : d / dist * speed;
            }
        }

        internal void Step(float dt)
        {
            Vector3 v = desiredVelocity;
            velocity = v;
            if (v == Vector3.zero) return;
            Vector3 d = ToGo;
            Vector3 step = Vector3.ClampMagnitude(v * dt, d.magnitude);
            if (updatePosition) transform.position += step;
            if (updateRotation) transform.rotation = Quaternion.LookRotation(new Vector3(v.x, 0f, v.z), Vector3.up);
        }
    }
}
