using UnityEngine;
using Zenject;

namespace Game.Enemies
{
    /// <summary>
    /// Handles ranged enemy movement using Unity's NavMeshAgent.
    ///
    /// ✅ NavMeshAgent provides:
    /// - Automatic pathfinding
    /// - Obstacle avoidance
    /// - Smooth movement
    /// - No manual pathfinding code needed
    ///
    /// IMPORTANT SCENE SETUP:
    /// - Add NavMeshAgent component to prefab
    /// - Ensure NavMeshSurface exists in scene and baked (Window → AI → Navigation)
    /// </summary>
    [RequireComponent(typeof(UnityEngine.AI.NavMeshAgent))]
    public class RangedEnemyMovement : MonoBehaviour
    {
        [Inject] private readonly RangedEnemySettings _settings;

        [SerializeField] private LayerMask _layerMask;

        private UnityEngine.AI.NavMeshAgent _navAgent;
        private Transform _target;

        // Pathfinding optimization
        private float _updatePathTimer;
        /// <summary>
        /// Repaths twice a second to limit pathfinding cost, so the destination can lag the player
        /// by up to half a second.
        /// </summary>
        private const float UPDATE_PATH_INTERVAL = 0.5f;

        private void Awake()
        {
            _navAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        }

        /// <summary>
        /// Runs after injection, which the container can do before Awake, so the agent is looked
        /// up here as well.
        /// </summary>
        [Inject]
        public void PostInject()
        {
            _navAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();

            // Apply settings to NavMeshAgent
            if (_navAgent != null)
            {
                _navAgent.speed = _settings.MoveSpeed;
                // The agent stops at the shooting distance, so it halts at roughly the range where
                // it starts firing.
                _navAgent.stoppingDistance = _settings.ShootingDistance;

                // Disable agent-driven rotation and up-axis alignment
                _navAgent.updateRotation = false;
                // Keeps the agent from turning the transform; the enemy resets its rotation each
                // frame as well.
                _navAgent.updateUpAxis = false;
            }
        }

        private void Update()
        {
            if (_target == null)
                return;

            // Update path at regular intervals, not every frame
            _updatePathTimer += Time.deltaTime;

            if (_updatePathTimer >= UPDATE_PATH_INTERVAL)
            {
                UpdatePath();
                _updatePathTimer = 0f;
            }
        }

        /// <summary>
        /// Set movement target (player position)
        /// </summary>
        public void SetTarget(Transform newTarget)
        {
            _target = newTarget;

            if (_target != null && _navAgent != null)
            {
                // Sets a destination at once so movement starts without waiting for the first
                // interval.
                UpdatePath();
            }
        }

        /// <summary>
        /// Update NavMeshAgent destination
        /// </summary>
        private void UpdatePath()
        {
            // Check if GameObject is active and NavMeshAgent is enabled
            if (_navAgent != null && _navAgent.isActiveAndEnabled && _target != null)
            {
                _navAgent.SetDestination(_target.position);
            }
        }

        /// <summary>
        /// Stop enemy movement (for death, etc.)
        /// </summary>
        public void Stop()
        {
            // Check if GameObject is active and NavMeshAgent is enabled
            if (_navAgent != null && _navAgent.isActiveAndEnabled)
            {
                _navAgent.isStopped = true;
            }
        }

        /// <summary>
        /// Resume enemy movement (for respawn)
        /// </summary>
        public void Resume()
        {
            // Check if GameObject is active and NavMeshAgent is enabled
            if (_navAgent != null && _navAgent.isActiveAndEnabled)
            {
                _navAgent.isStopped = false;
            }
        }

        /// <summary>
        /// Check if enemy is within shooting range of target
        /// </summary>
        public bool IsInShootingRange()
        {
            if (_navAgent == null || _target == null)
                return false;

            // Straight-line distance, not path distance, so a wall between them still counts as in
            // range.
            float distanceToTarget = Vector3.Distance(transform.position, _target.position);
            return distanceToTarget <= _settings.ShootingDistance;
        }

        /// <summary>
        /// Check if enemy has line of sight to target (raycast check)
        /// </summary>
        public bool HasLineOfSight()
        {
            if (_target == null)
                return false;

            Vector3 directionToTarget = (_target.position - transform.position).normalized;
            float distanceToTarget = Vector3.Distance(transform.position, _target.position);

            // Raycast from enemy to target
            RaycastHit hit;
            // Only layers in the mask can block; an empty mask hits nothing and always reports
            // clear sight.
            if (Physics.Raycast(transform.position, directionToTarget, out hit, distanceToTarget, _layerMask))
            {
                // Blocked unless the hit is the target itself
                return hit.transform == _target;
            }

            // Nothing in the way
            return true;
        }
    }
}
