using UnityEngine;

namespace Game.Enemies
{
    /// <summary>
    /// Targeted burst pattern: projectiles in fan pattern aimed at player.
    /// Leaves gaps between projectiles for player to dodge.
    ///
    /// Create via: Right-click → Create → Game → Boss Patterns → Targeted Burst
    /// </summary>
    [CreateAssetMenu(fileName = "TargetedBurstPattern", menuName = "Game/Boss Patterns/Targeted Burst")]
    public class TargetedBurstPattern : BossAttackPattern
    {
        [Header("Targeted Burst Settings")]
        [SerializeField] private float spreadAngle = 30f; // Spread angle to each side in degrees

        /// <summary>
        /// Execute targeted burst - projectiles fan out toward player.
        /// </summary>
        public override void Execute(Vector3 position, Transform target, System.Action<Vector3, Vector3> spawnProjectile)
        {
            Vector3 directionToTarget = GetDirectionToTarget(position, target);

            // Returns early to avoid dividing by zero when count is 1.
            if (projectileCount == 1)
            {
                // Single projectile - direct shot
                spawnProjectile(position, directionToTarget);
                return;
            }

            // Calculate angle between projectiles
            // angleStep = total spread / (count - 1) to create even spacing
            float angleStep = (spreadAngle * 2f) / (projectileCount - 1);
            float startAngle = -spreadAngle;

            // Spawn projectiles in fan pattern
            for (int i = 0; i < projectileCount; i++)
            {
                float currentAngle = startAngle + (i * angleStep);
                Vector3 direction = RotateDirection(directionToTarget, currentAngle);
                spawnProjectile(position, direction);
            }
        }
    }
}
