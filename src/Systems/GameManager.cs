/*
 * Holds the session state, the score and the counters, and changes them in response to signals
 * from the SignalBus. Enemy deaths add kills and score, wave ends count waves, player death
 * switches to GameOver and fires GameOverSignal, and victory switches to Victory. Initialize must
 * run before any signal arrives, since it subscribes and resets the counters; Dispose removes
 * those subscriptions. Game time advances only while Playing, through UpdateGameTime. Pause and
 * resume also set Time.timeScale, so the state and Unity's clock change together.
 */
using System;
using UnityEngine;
using Zenject;
using Game.Signals;

namespace Game.Systems
{
    /// <summary>
    /// Управляет состоянием игры и глобальной логикой
    /// </summary>
    public class GameManager : IInitializable, IDisposable
    {
        private readonly SignalBus signalBus;

        private GameState currentState;
        private int score;
        private int enemiesKilled;
        private int wavesCompleted;
        private float gameTime;

        public GameState CurrentState => currentState;
        public int Score => score;
        public int EnemiesKilled => enemiesKilled;
        public float GameTime => gameTime;

        public event Action<GameState> OnStateChanged;
        public event Action<int> OnScoreChanged;

        public GameManager(SignalBus signalBus)
        {
            this.signalBus = signalBus;
        }

        public void Initialize()
        {
            signalBus.Subscribe<EnemyDeathSignal>(OnEnemyDeath);
            signalBus.Subscribe<PlayerDeathSignal>(OnPlayerDeath);
            signalBus.Subscribe<VictorySignal>(OnVictory);
            signalBus.Subscribe<WaveEndSignal>(OnWaveEnd);

            currentState = GameState.Playing;
            score = 0;
            enemiesKilled = 0;
            gameTime = 0f;
        }

        public void Dispose()
        {
            // TryUnsubscribe lets disposal go ahead without throwing when a subscription is
            // absent.
            signalBus.TryUnsubscribe<EnemyDeathSignal>(OnEnemyDeath);
            signalBus.TryUnsubscribe<PlayerDeathSignal>(OnPlayerDeath);
            signalBus.TryUnsubscribe<VictorySignal>(OnVictory);
            signalBus.TryUnsubscribe<WaveEndSignal>(OnWaveEnd);
        }

        public void UpdateGameTime(float deltaTime)
        {
            // Time accumulates only in Playing, and the delta is ignored in any other state. The
            // caller supplies deltaTime.
            if (currentState == GameState.Playing)
            {
                gameTime += deltaTime;
            }
        }

        private void OnEnemyDeath(EnemyDeathSignal signal)
        {
            enemiesKilled++;
            AddScore(signal.ScoreValue);
        }

        /// <summary>
        /// GameOverSignal carries the score and the waves completed as they stand at the moment of
        /// death.
        /// </summary>
        private void OnPlayerDeath()
        {
            // The state is set before the signal is fired, so OnStateChanged listeners have
            // already run and CurrentState reads GameOver when GameOverSignal goes out.
            SetState(GameState.GameOver);
            signalBus.Fire(new GameOverSignal(score, wavesCompleted));
        }

        private void OnWaveEnd()
        {
            wavesCompleted++;
        }

        private void OnVictory(VictorySignal signal)
        {
            // The signal's payload is not read here; only the state changes.
            SetState(GameState.Victory);
        }

        public void AddScore(int points)
        {
            score += points;
            OnScoreChanged?.Invoke(score);
        }

        public void SetState(GameState newState)
        {
            // Setting the current state again does nothing and raises no OnStateChanged.
            if (currentState == newState)
                return;

            currentState = newState;
            OnStateChanged?.Invoke(newState);
        }

        public void PauseGame()
        {
            // Pausing works only from Playing, so a call in GameOver or Victory leaves both the
            // state and timeScale untouched.
            if (currentState == GameState.Playing)
            {
                SetState(GameState.Paused);
                Time.timeScale = 0f;
            }
        }

        public void ResumeGame()
        {
            if (currentState == GameState.Paused)
            {
                SetState(GameState.Playing);
                Time.timeScale = 1f;
            }
        }

        public void RestartGame()
        {
            // The time scale is restored first, so a restart from Paused unfreezes time.
            // OnScoreChanged is not raised for the reset score, and OnStateChanged fires only if
            // the state was not already Playing.
            Time.timeScale = 1f;
            score = 0;
            enemiesKilled = 0;
            wavesCompleted = 0;
            gameTime = 0f;
            SetState(GameState.Playing);
        }
    }
}
