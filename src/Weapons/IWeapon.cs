using System;
using UnityEngine;

namespace Game.Weapons
{
    /// <summary>
    /// Interface for weapon classes (PistolWeapon, ShotgunWeapon, etc.).
    ///
    /// NOTE: Currently NOT USED. PlayerShooting uses Projectile.Pool directly with
    /// ProjectileTypeData for simplicity and 2D alignment. Kept for potential
    /// future use if weapon-specific behavior is needed (e.g., ammo systems).
    /// </summary>
    [Obsolete("IWeapon is no longer used. PlayerShooting now uses Projectile.Pool directly with ProjectileTypeData.")]
    public interface IWeapon
    {
        /// <summary>
        /// Fire the weapon in the specified direction from the origin position.
        /// </summary>
        /// <param name="origin">Position to spawn projectile(s) from</param>
        /// <param name="direction">Direction to fire (should be normalized)</param>
        void Fire(Vector3 origin, Vector3 direction);

        /// <summary>
        /// Get the weapon's cooldown time between shots.
        /// </summary>
        /// <returns>Cooldown time in seconds</returns>
        float GetFireRate();

        /// <summary>
        /// Check if the weapon can currently fire (not on cooldown, has ammo, etc.).
        /// </summary>
        /// <returns>True if weapon can fire, false otherwise</returns>
        bool CanFire();
    }
}
