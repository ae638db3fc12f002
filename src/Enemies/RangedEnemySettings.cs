/*
 * Holds designer-tuned values for a ranged enemy: health, speed, shooting distance, projectile
 * damage, speed, rate and looks, spawn radius and score. Each value is a private serialized field
 * exposed through a read-only property, so runtime code can read the asset but cannot change it.
 */
using UnityEngine;

namespace Game.Enemies
{
    /// <summary>
    /// ScriptableObject containing all configuration data for Ranged enemy.
    /// Designers can create multiple variations (fast, tanky, glass cannon).
    /// </summary>
    [CreateAssetMenu(fileName = "RangedEnemySettings", menuName = "Game/Ranged Enemy Settings")]
    public class RangedEnemySettings : ScriptableObject
    {
        [Header("Health")]
        [SerializeField] private float health = 50f;
        public float Health => health;

        [Header("Movement")]
        [SerializeField] private float moveSpeed = 5f;
        public float MoveSpeed => moveSpeed;

        [SerializeField] private float shootingDistance = 5f;
        /// <summary>
        /// RangedEnemyMovement uses this both as the NavMeshAgent stopping distance and as the
        /// range check, so the enemy halts at the distance it starts shooting from.
        /// </summary>
        public float ShootingDistance => shootingDistance;

        [Header("Combat")]
        [SerializeField] private float projectileDamage = 5f;
        public float ProjectileDamage => projectileDamage;

        [SerializeField] private float projectileSpeed = 15f;
        public float ProjectileSpeed => projectileSpeed;

        [SerializeField] private float fireRate = 1f; // shots per second
        /// <summary>
        /// RangedEnemy waits 1 / FireRate seconds between shots: 1 gives one shot per second, 2
        /// gives 0.5 s, and 0 gives an infinite interval.
        /// </summary>
        public float FireRate => fireRate;

        [SerializeField] private Sprite projectileSprite;
        public Sprite ProjectileSprite => projectileSprite;

        [SerializeField] private Color projectileTrailColor = Color.red;
        public Color ProjectileTrailColor => projectileTrailColor;

        [Header("Spawning")]
        [SerializeField] private float spawnRadius = 20f;
        public float SpawnRadius => spawnRadius;

        [SerializeField] private int scoreValue = 20;
        public int ScoreValue => scoreValue;
    }
}
