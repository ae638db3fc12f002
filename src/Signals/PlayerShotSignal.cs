using UnityEngine;

namespace Game.Signals
{
    /// <summary>
    /// Signal fired when the player shoots
    /// </summary>
    public class PlayerShotSignal
    {
        public Vector3 Origin { get; }
        public Vector3 Direction { get; }
        
        /// <summary>
        /// Direction is passed as given; this signal does not normalize it.
        /// </summary>
        public PlayerShotSignal(Vector3 origin, Vector3 direction)
        {
            Origin = origin;
            Direction = direction;
        }
    }
    
    /// <summary>
    /// Signal fired when the player wins (completes all waves)
    /// </summary>
    public class VictorySignal
    {
        public int FinalScore { get; }
        public int EnemiesKilled { get; }
        public float GameTime { get; }
        
        /// <summary>
        /// GameTime is a float, so its unit comes from whoever raises the signal.
        /// </summary>
        public VictorySignal(int finalScore, int enemiesKilled, float gameTime)
        {
            FinalScore = finalScore;
            EnemiesKilled = enemiesKilled;
            GameTime = gameTime;
        }
    }
}
