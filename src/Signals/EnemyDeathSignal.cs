using UnityEngine;

namespace Game.Signals
{
    /// <summary>
    /// Signal fired when an enemy dies
    /// Used to trigger on-death effects and scoring
    /// </summary>
    public class EnemyDeathSignal
    {
        public Vector3 Position { get; }
        public int ScoreValue { get; }
        
        /// <summary>
        /// Score awarded for this kill, carried with the death position so effects and scoring
        /// share one message.
        /// </summary>
        public EnemyDeathSignal(Vector3 position, int scoreValue)
        {
            Position = position;
            ScoreValue = scoreValue;
        }
    }
}
