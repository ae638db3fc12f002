// Stand-in for Unity's AI Navigation: NavMeshAgent walks straight to its destination (no path finding), NavMeshSurface.
using UnityEngine;

namespace UnityEngine.AI
{
    /// <summary>An agent that each physics step walks straight toward its destination on the XZ plane.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool updateRotation = true;
        public bool updateUpAxis = true;
        public bool isStopped;

        private Vector3 _destination;
        private bool _hasDestination;

        public void SetDestination(Vector3 target)
        {
            _destination = target;
            _hasDestination = true;
        }

        // Walks at speed, halting at stoppingDistance; faces the walk when updateRotation.
        internal void Step(float deltaTime)
        {
            if (!_hasDestination || isStopped || !isActiveAndEnabled)
            {
                return;
            }
            Vector3 p = transform.position, to = new Vector3(_destination.x - p.x, 0f, _destination.z - p.z);
            float left = to.magnitude - stoppingDistance;
            if (left <= 0f)
            {
                return;
            }
            Vector3 dir = to.normalized;
            transform.position = p + dir * System.MathF.Min(speed * deltaTime, left);
            if (updateRotation)
            {
                transform.rotation = Quaternion.LookRotation(dir);
            }
        }
    }
}

namespace Unity.AI.Navigation
{
    /// <summary>The walkable surface; BuildNavMesh has nothing to bake, as agents walk straight.</summary>
    public class NavMeshSurface : MonoBehaviour
    {
        public void BuildNavMesh()
        {
            // No path finding: agents walk straight, so there is no mesh to rebuild.
        }
    }
}
