/*
 * Keeps the HUD text and health display in step with the injected game services. Start subscribes
 * to health and score events and to the wave-start and game-over signals, and OnDestroy removes
 * them. The wave and enemy counters are also refreshed every frame. On game over it shows the
 * final score panel and reloads the active scene three seconds later.
 */
using TMPro;
using Zenject;
using Game.Systems;
using Game.Signals;
using UnityEngine;
using Game.Player;

namespace Game.UI
{
    public class GameHUD : MonoBehaviour
    {
        [Header("Health Display")]
        [SerializeField] private HeartHealthDisplay heartHealthDisplay;
        [SerializeField] private HealthBar healthBar; // Keep for backwards compatibility

        [Header("References")]
        [SerializeField] private TextMeshProUGUI scoreText;
        [SerializeField] private TextMeshProUGUI waveText;
        [SerializeField] private TextMeshProUGUI enemiesText;
        [SerializeField] private GameObject gameOverPanel;
        [SerializeField] private TextMeshProUGUI finalScoreText;
        
        /// <summary>
        /// Filled by Zenject; Start subscribes through these references, so injection must already
        /// have happened by then.
        /// </summary>
        [Inject] private readonly GameManager gameManager;
        [Inject] private readonly WaveManager waveManager;
        [Inject] private readonly PlayerHealth playerHealth;
        [Inject] private readonly SignalBus signalBus;
        
        /// <summary>
        /// Restarts the game by reloading the current scene.
        /// </summary>
        public void RestartGame()
        {
            // Reloading the active scene by its build index rebuilds every scene object, which
            // resets the run.
            UnityEngine.SceneManagement.SceneManager.LoadScene(
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex
            );
        }

        private void Start()
        {
            if (playerHealth != null)
            {
                // The heart display takes priority here and in OnHealthChanged; the bar is updated
                // only when no heart display is assigned.
                playerHealth.OnHealthChanged += OnHealthChanged;
                // Initialize display
                if (heartHealthDisplay != null)
                {
                    heartHealthDisplay.SetHealth(playerHealth.CurrentHearts, playerHealth.MaxHearts);
                }
                else if (healthBar != null)
                {
                    // Set immediately so the bar starts at the real value instead of sliding down
                    // from full.
                    healthBar.SetHealthImmediate(playerHealth.CurrentHearts, playerHealth.MaxHearts);
                }
            }
            
            if (gameManager != null)
            {
                gameManager.OnScoreChanged += OnScoreChanged;
            }
            
            // Signal subscriptions
            signalBus.Subscribe<WaveStartSignal>(OnWaveStart);
            signalBus.Subscribe<GameOverSignal>(OnGameOver);
            
            if (gameOverPanel != null)
            {
                // Hidden at start so it appears only when a GameOverSignal arrives.
                gameOverPanel.SetActive(false);
            }
            
            UpdateUI();
        }
        
        private void OnDestroy()
        {
            if (playerHealth != null)
            {
                playerHealth.OnHealthChanged -= OnHealthChanged;
            }
            if (gameManager != null)
            {
                gameManager.OnScoreChanged -= OnScoreChanged;
            }
            // TryUnsubscribe does not fail when the subscription is absent.
            signalBus.TryUnsubscribe<WaveStartSignal>(OnWaveStart);
            signalBus.TryUnsubscribe<GameOverSignal>(OnGameOver);
        }
        
        private void Update()
        {
            // Polled each frame, because the enemy count can change without any signal this class
            // listens to.
            UpdateWaveInfo();
        }
        
        private void OnHealthChanged(int current, int max)
        {
            if (heartHealthDisplay != null)
            {
                heartHealthDisplay.SetHealth(current, max);
            }
            else if (healthBar != null)
            {
                healthBar.SetHealth(current, max);
            }
        }
        
        private void OnScoreChanged(int newScore)
        {
            if (scoreText != null)
            {
                scoreText.text = $"Score: {newScore}";
            }
        }
        
        private void OnWaveStart(WaveStartSignal signal)
        {
            // Refreshes at once when the signal arrives, instead of waiting for the next Update.
            UpdateWaveInfo();
        }
        
        private void OnGameOver(GameOverSignal signal)
        {
            if (gameOverPanel != null)
            {
                gameOverPanel.SetActive(true);
            }
            
            if (finalScoreText != null)
            {
                finalScoreText.text = $"Final Score: {signal.FinalScore}\nWaves: {signal.WavesCompleted}";
            }
            // Invoke counts scaled time, so the reload waits while Time.timeScale is 0.
            Invoke(nameof(RestartGame), 3f);
        }
        
        private void UpdateUI()
        {
            // With no GameManager, the score shows as "Score: 0".
            OnScoreChanged(gameManager?.Score ?? 0);
            UpdateWaveInfo();
        }
        
        private void UpdateWaveInfo()
        {
            if (waveManager != null)
            {
                if (waveText != null)
                {
                    waveText.text = $"Wave: {waveManager.CurrentWave}";
                }
                
                if (enemiesText != null)
                {
                    enemiesText.text = $"Enemies: {waveManager.EnemiesRemaining}";
                }
            }
        }
    }
}
