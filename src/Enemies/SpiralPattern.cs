using UnityEngine;
using System.Collections;

namespace Game.Enemies
{
    /// <summary>
    /// Spiral pattern: Shoots projectiles in circular pattern rotating over time.
    ///
    /// Create via: Right-click → Create → Game → Boss Patterns → Spiral
    /// </summary>
    [CreateAssetMenu(fileName = "SpiralPattern", menuName = "Game/Boss Patterns/Spiral")]
    public class SpiralPattern : BossAttackPattern
    {
        [Header("Spiral Settings")]
        [SerializeField] private float angleIncrement = 18f; // Degrees per shot

        /// <summary>
        /// Execute spiral pattern - runs as a coroutine on the target's MonoBehaviour.
        /// </summary>
        public override void Execute(Vector3 position, Transform target, System.Action<Vector3, Vector3> spawnProjectile)
        {
            // Get MonoBehaviour from target to start coroutine
            var monoBehaviour = target.GetComponent<MonoBehaviour>();
            if (monoBehaviour != null)
            {
                monoBehaviour.StartCoroutine(ExecuteCoroutine(position, target, spawnProjectile));
            }
        }

        private IEnumerator ExecuteCoroutine(Vector3 position, Transform target, System.Action<Vector3, Vector3> spawnProjectile)
        {
            // Spawn all projectiles in spiral pattern
            float currentAngle = 0f;
            for (int i = 0; i < projectileCount; i++)
            {
                // Rotates around Y, keeping every shot on the XZ plane.
                Vector3 direction = Quaternion.Euler(0, currentAngle, 0) * Vector3.forward;
                spawnProjectile(position, direction);
                currentAngle += angleIncrement; // Accumulate for next projectile

                // Delay before next projectile
                if (delayBetweenProjectiles > 0)
                {
                    yield return new WaitForSeconds(delayBetweenProjectiles);
                }
            }
        }
    }
}
