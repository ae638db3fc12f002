using System.Collections.Generic;
using UnityEngine;

namespace Game.Systems
{
    /// <summary>
    /// Настройки волн врагов
    /// </summary>
    [CreateAssetMenu(fileName = "WaveSettings", menuName = "Game/Wave Settings")]
    public class WaveSettings : ScriptableObject
    {
        [Header("Wave Data")]
        [Tooltip("Список настроенных волн. Если пусто, используется старая логика.")]
        [SerializeField] private List<WaveData> waves = new List<WaveData>();

        [Header("Wave Configuration (Fallback)")]
        [SerializeField] private int baseEnemiesPerWave = 10;
        [SerializeField] private float enemyIncreasePerWave = 2f;
        [SerializeField] private float timeBetweenWaves = 5f;

        [Header("Spawn Configuration (Fallback)")]
        [SerializeField] private float baseSpawnInterval = 2f;
        [SerializeField] private float spawnIntervalDecrease = 0.1f;
        [SerializeField] private float minSpawnInterval = 0.5f;

        public List<WaveData> Waves => waves;
        public int BaseEnemiesPerWave => baseEnemiesPerWave;
        public float EnemyIncreasePerWave => enemyIncreasePerWave;
        public float TimeBetweenWaves => timeBetweenWaves;
        public float BaseSpawnInterval => baseSpawnInterval;
        public float SpawnIntervalDecrease => spawnIntervalDecrease;
        public float MinSpawnInterval => minSpawnInterval;

        /// <summary>
        /// Общее количество настроенных волн
        /// </summary>
        public int TotalWaves => waves?.Count ?? 0;

        /// <summary>
        /// Есть ли настроенные данные для волны с указанным номером
        /// </summary>
        public bool HasWaveData(int waveNumber)
        {
            // waveNumber is 1-based and must be at least 1, since only the upper bound is checked
            // here.
            return waves != null && waves.Count > 0 && waveNumber <= waves.Count;
        }

        /// <summary>
        /// Получить данные волны по номеру (с 1), или null если их нет
        /// </summary>
        public WaveData GetWaveData(int waveNumber)
        {
            if (HasWaveData(waveNumber))
            {
                // Wave 1 maps to index 0.
                return waves[waveNumber - 1];
            }
            return null;
        }

        /// <summary>
        /// Является ли волна последней из настроенных
        /// </summary>
        public bool IsLastWave(int waveNumber)
        {
            // Uses >= so any number past the end also counts as last. With no waves it is never
            // true.
            return TotalWaves > 0 && waveNumber >= TotalWaves;
        }
    }
}
