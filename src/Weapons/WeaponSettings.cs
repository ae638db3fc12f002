/*
 * Asset that holds weapon tuning values, edited in the inspector and exposed read-only through
 * properties. The shot cooldown is derived from the fire rate.
 */
using UnityEngine;

namespace Game.Weapons
{
    [CreateAssetMenu(fileName = "WeaponSettings", menuName = "Game/Weapon Settings")]
    /// <summary>
    /// ScriptableObject для настроек оружия
    /// </summary>
    public class WeaponSettings : ScriptableObject
    {
        [Header("Fire Rate")]
        [SerializeField] private float fireRate = 5f; // flames per second
        [SerializeField] private bool automaticFire = false;

        [Header("Projectile")]
        [SerializeField] private float projectileDamage = 25f;
        [SerializeField] private float projectileSpeed = 20f; // m/s
        [SerializeField] private float projectileLifetime = 3f;
        [SerializeField] private float projectileSize = 0.2f;

        // Public properties for accessing settings
        public float FireRate => fireRate;
        /// <summary>
        /// Seconds between shots: the default rate of 5 per second gives 0.2 s. A fireRate of 0
        /// yields positive infinity rather than an exception.
        /// </summary>
        public float FireCooldown => 1f / fireRate;
        public bool AutomaticFire => automaticFire;
        public float ProjectileDamage => projectileDamage;
        public float ProjectileSpeed => projectileSpeed;
        public float ProjectileLifetime => projectileLifetime;
        public float ProjectileSize => projectileSize;
    }
}
