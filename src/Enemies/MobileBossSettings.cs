using UnityEngine;

namespace Game.Enemies
{
    /// <summary>
    /// Movement options for MobileBoss enemy.
    /// </summary>
    public enum MovementChoice
    {
        /// <summary>
        /// Entry order sets the stored enum values, so reordering changes the choice saved in
        /// existing assets.
        /// </summary>
        Random,             // Randomly choose between dash/teleport
        Alternate,          // Always alternate between dash and teleport
        /// <summary>
        /// The 70/30 split is fixed in the movement code, not configurable here.
        /// </summary>
        PreferDash,         // Bias towards dash (70% dash, 30% teleport)
        PreferTeleport      // Bias towards teleport (70% teleport, 30% dash)
    }

    /// <summary>
    /// Movement actions the MobileBoss can perform.
    /// </summary>
    public enum MovementType
    {
        Teleport,      // Vanish and reappear instantly
        Dash           // Quick movement with trail
    }

    /// <summary>
    /// ScriptableObject containing all configuration data for MobileBoss enemy.
    /// Demonstrates boss-specific features with dash/teleport and attack patterns.
    /// </summary>
    [CreateAssetMenu(fileName = "MobileBossSettings", menuName = "Game/Mobile Boss Settings")]
    public class MobileBossSettings : ScriptableObject
    {
        [Header("Health")]
        [SerializeField] private float health = 250f;
        public float Health => health;

        [Header("Combat")]
        [SerializeField] private float projectileDamage = 10f;
        public float ProjectileDamage => projectileDamage;

        [SerializeField] private float projectileSpeed = 12f;
        public float ProjectileSpeed => projectileSpeed;

        /// <summary>
        /// Seconds between volleys, counted from the end of the previous attack check.
        /// </summary>
        [SerializeField] private float attackCooldown = 2.5f;
        public float AttackCooldown => attackCooldown;

        [SerializeField] private Sprite projectileSprite;
        public Sprite ProjectileSprite => projectileSprite;

        [SerializeField] private Color projectileTrailColor = new Color(0.5f, 0f, 0.8f); // Purple
        public Color ProjectileTrailColor => projectileTrailColor;

        [Header("Movement Choice")]
        [SerializeField] private MovementChoice movementChoice = MovementChoice.Random;
        public MovementChoice MovementChoice => movementChoice;

        [Header("Teleport Settings")]
        [SerializeField] private float teleportCooldown = 4f;
        public float TeleportCooldown => teleportCooldown;

        [SerializeField] private float teleportMinDistance = 5f;
        public float TeleportMinDistance => teleportMinDistance;

        /// <summary>
        /// Should be at least the minimum, since both feed one random range.
        /// </summary>
        [SerializeField] private float teleportMaxDistance = 10f;
        public float TeleportMaxDistance => teleportMaxDistance;

        [Header("Dash Settings")]
        [SerializeField] private float dashCooldown = 2f;
        public float DashCooldown => dashCooldown;

        [SerializeField] private float dashDuration = 0.4f;
        public float DashDuration => dashDuration;

        /// <summary>
        /// The maximum distance from the player at the landing point, not the length of the dash.
        /// </summary>
        [SerializeField] private float dashDistance = 8f;
        public float DashDistance => dashDistance;

        [Header("Attack Patterns")]
        [SerializeField] private BossAttackPattern[] attackPatterns;
        public BossAttackPattern[] AttackPatterns => attackPatterns;

        /// <summary>
        /// When false, patterns run in array order and wrap around.
        /// </summary>
        [SerializeField] private bool randomizePatterns = true;
        public bool RandomizePatterns => randomizePatterns;

        [Header("Spawning")]
        [SerializeField] private float spawnRadius = 25f;
        public float SpawnRadius => spawnRadius;

        [SerializeField] private int scoreValue = 100;
        public int ScoreValue => scoreValue;
    }
}
