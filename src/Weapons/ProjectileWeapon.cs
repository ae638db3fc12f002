/*
 * Weapon wrapper that takes a projectile from Projectile.Pool, places it at the origin and turns
 * it to face the direction. A cooldown taken from WeaponSettings limits how often it fires.
 * GetFireRate only reports the setting; the limit comes from FireCooldown.
 */
using UnityEngine;

namespace Game.Weapons
{
    /// <summary>
    /// Projectile weapon implementation
    /// @deprecated PlayerShooting now uses Projectile.Pool directly for multi-element support
    /// </summary>
    [System.Obsolete("ProjectileWeapon is no longer used. PlayerShooting now uses Projectile.Pool directly with ProjectileTypeData.")]
    public class ProjectileWeapon : IWeapon
    {
        private readonly Projectile.Pool projectilePool;
        private readonly WeaponSettings settings;
        
        /// <summary>
        /// The start value makes the first shot pass the check: with a cooldown of 0.5 at time 0, 0
        /// is at least -998.5.
        /// </summary>
        private float lastFireTime = -999f;
        
        public ProjectileWeapon(Projectile.Pool projectilePool, WeaponSettings settings)
        {
            this.projectilePool = projectilePool;
            this.settings = settings;
        }
        
        public void Fire(Vector3 origin, Vector3 direction)
        {
            if (!CanFire())
                return;
                
            var projectile = projectilePool.Spawn();
            projectile.transform.position = origin;
            projectile.transform.rotation = Quaternion.LookRotation(direction);
            // The time is recorded only after a spawn, so calls that are refused do not restart
            // the cooldown.
            lastFireTime = Time.time;
        }
        
        public float GetFireRate()
        {
            return settings.FireRate;
        }
        
        public bool CanFire()
        {
            // With a cooldown of 0.5 after a shot at 10 seconds, firing becomes possible again at
            // 10.5.
            return Time.time >= lastFireTime + settings.FireCooldown;
        }
    }
}
