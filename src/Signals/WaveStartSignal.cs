using Game.Systems;

namespace Game.Signals
{
    /// <summary>
    /// Signal fired when a new wave starts
    /// </summary>
    public class WaveStartSignal
    {
        public int WaveNumber { get; }
        public EnemySpawnInfo[] Enemies { get; }
        
        /// <summary>
        /// Enemies may be null when the wave is started without a spawn list, so listeners must
        /// check before iterating.
        /// </summary>
        public WaveStartSignal(int waveNumber, EnemySpawnInfo[] enemies = null)
        {
            WaveNumber = waveNumber;
            Enemies = enemies;
        }
    }
    
    /// <summary>
    /// Signal fired when a wave is completed
    /// </summary>
    public class WaveEndSignal
    {
        public int WaveNumber { get; }
        
        public WaveEndSignal(int waveNumber)
        {
            WaveNumber = waveNumber;
        }
    }
    
    /// <summary>
    /// Signal fired when the game is over (player dead)
    /// </summary>
    public class GameOverSignal
    {
        public int FinalScore { get; }
        public int WavesCompleted { get; }
        
        /// <summary>
        /// Completed waves are reported alongside the score so the game-over screen can show both.
        /// </summary>
        public GameOverSignal(int finalScore, int wavesCompleted)
        {
            FinalScore = finalScore;
            WavesCompleted = wavesCompleted;
        }
    }
}
