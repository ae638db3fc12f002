namespace Game.Enemies
{
    /// <summary>
    /// Kinds of enemies in the game.
    /// </summary>
    public enum EnemyType
    {
        /// <summary>
        /// Members are compared by name in code, but their order sets the values stored in
        /// serialized data.
        /// </summary>
        Melee,
        Ranged,
        Boss
    }
}
