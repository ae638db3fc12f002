namespace Game.Systems
{
    /// <summary>
    /// Interface for objects that can receive damage.
    /// Provides type-safe damage handling across all entities (enemies, player, destructible objects).
    /// Enables consistent damage calculation and feedback systems.
    /// </summary>
    public interface IDamageable
    {
        /// <summary>
        /// Apply damage to this entity and handle consequences.
        /// </summary>
        /// <param name="damage">Amount of damage to apply</param>
        void TakeDamage(float damage);
    }
}
