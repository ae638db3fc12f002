/*
 * Runs the wave cycle. Initialize subscribes to enemy deaths and starts wave 1; each death lowers
 * the remaining count, and reaching zero ends the wave with WaveEndSignal. While no wave is
 * active, Tick counts up to TimeBetweenWaves and then starts the next wave. Enemy counts come from
 * the wave's WaveData when WaveSettings has one, and otherwise from a linear formula. Finishing
 * the last configured wave fires VictorySignal with totals read from GameManager and stops further
 * waves.
 */
using UnityEngine;
using Zenject;
using Game.Signals;

namespace Game.Systems
{
    /// <summary>
    /// Управляет волнами врагов и условием победы
    /// </summary>
    public class WaveManager : IInitializable, ITickable
    {
        private readonly SignalBus signalBus;
        private readonly WaveSettings settings;
        private readonly GameManager gameManager;

        private int currentWave;
        private float waveTimer;
        private bool waveActive;
        private int enemiesRemainingInWave;
        /// <summary>
        /// Set once on victory; from then on Tick never starts another wave.
        /// </summary>
        private bool gameCompleted;

        public int CurrentWave => currentWave;
        public bool IsWaveActive => waveActive;
        public int EnemiesRemaining => enemiesRemainingInWave;

        public WaveManager(SignalBus signalBus, WaveSettings settings, GameManager gameManager)
        {
            this.signalBus = signalBus;
            this.settings = settings;
            this.gameManager = gameManager;
        }

        public void Initialize()
        {
            signalBus.Subscribe<EnemyDeathSignal>(OnEnemyDeath);
            StartNextWave();
        }

        public void Tick()
        {
            if (gameCompleted)
                return;

            if (!waveActive)
            {
                // Uses Time.deltaTime, so the gap between waves stops while timeScale is 0.
                waveTimer += Time.deltaTime;
                if (waveTimer >= settings.TimeBetweenWaves)
                {
                    StartNextWave();
                }
            }
        }

        private void StartNextWave()
        {
            // currentWave starts at 0, so the first call makes it 1, matching the 1-based WaveData
            // lookup.
            currentWave++;
            waveActive = true;
            waveTimer = 0f;

            // Загружаем данные волны из WaveData ScriptableObject
            WaveData waveData = settings.GetWaveData(currentWave);

            if (waveData != null)
            {
                // Используем WaveData для расчета врагов
                enemiesRemainingInWave = waveData.GetTotalEnemyCount();
                // ToArray gives the signal its own array of the same entry objects.
                signalBus.Fire(new WaveStartSignal(currentWave, waveData.enemies.ToArray()));
            }
            else
            {
                // Fallback на старую логику если нет WaveData
                enemiesRemainingInWave = GetEnemiesForWave(currentWave);
                signalBus.Fire(new WaveStartSignal(currentWave, null));
            }
        }

        private void OnEnemyDeath(EnemyDeathSignal signal)
        {
            // Deaths that arrive while no wave is active still lower the count, but the waveActive
            // check keeps EndWave from running again.
            enemiesRemainingInWave--;

            if (enemiesRemainingInWave <= 0 && waveActive)
            {
                EndWave();
            }
        }

        private void EndWave()
        {
            waveActive = false;
            signalBus.Fire(new WaveEndSignal(currentWave));

            // Проверяем состояние для достижения победы
            if (settings.IsLastWave(currentWave))
            {
                // With no configured waves IsLastWave is always false, so fallback waves go on
                // without end.
                OnVictoryAchieved();
            }
        }

        private void OnVictoryAchieved()
        {
            // Отправляем сигнал о победе
            gameCompleted = true;
            signalBus.Fire(new VictorySignal(gameManager.Score, gameManager.EnemiesKilled, gameManager.GameTime));
        }

        public int GetEnemiesForWave(int wave)
        {
            // With the defaults of 10 and 2, wave 1 gives 10 enemies and wave 3 gives 14.
            return Mathf.RoundToInt(settings.BaseEnemiesPerWave + (wave - 1) * settings.EnemyIncreasePerWave);
        }

        public float GetSpawnIntervalForWave(int wave)
        {
            float interval = settings.BaseSpawnInterval - (wave - 1) * settings.SpawnIntervalDecrease;
            // With the defaults of 2, 0.1 and 0.5, wave 6 gives 1.5 s, and from wave 16 on the
            // interval stays at the 0.5 s floor.
            return Mathf.Max(settings.MinSpawnInterval, interval);
        }

        /// <summary>
        /// Получить WaveData для текущей волны
        /// </summary>
        public WaveData GetWaveData(int wave)
        {
            return settings.GetWaveData(wave);
        }
    }
}
