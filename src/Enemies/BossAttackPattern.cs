using UnityEngine;

namespace Game.Enemies
{
    /// <summary>
    /// Base of the boss's attack patterns: spawns projectiles through the callback it is given.
    /// </summary>
    public abstract class BossAttackPattern : ScriptableObject
    {
        [Header("Pattern Settings")]
        [SerializeField] protected int projectileCount = 8;
        [SerializeField] protected float delayBetweenProjectiles = 0.1f;

        public abstract void Execute(Vector3 position, Transform target, System.Action<Vector3, Vector3> spawnProjectile);

        /// <summary>
        /// Flat direction on the XZ plane from the position toward the target.
        /// </summary>
        protected Vector3 GetDirectionToTarget(Vector3 position, Transform target)
        {
            Vector3 direction = target.position - position;
            direction.y = 0f;
            return direction.normalized;
        }

        /// <summary>
        /// The direction turned by the given degrees about the Y axis.
        /// </summary>
        protected Vector3 RotateDirection(Vector3 direction, float degrees)
        {
            return Quaternion.Euler(0f, degrees, 0f) * direction;
        }
    }
}
