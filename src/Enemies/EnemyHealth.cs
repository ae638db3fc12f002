using Game.Systems;

namespace Game.Enemies
{
    /// <summary>
    /// The health of an enemy: HealthComponent's rules as they are.
    /// </summary>
    public class EnemyHealth : HealthComponent
    {
    }
}
