/*
 * Describes one wave's enemies as a ScriptableObject asset: a list of entries, each pairing an
 * enemy type and prefab with a count, plus the interval between spawns. GetTotalEnemyCount sums
 * the counts, and WaveManager uses that sum as the number of deaths that end the wave.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Enemies;

namespace Game.Systems
{
    /// <summary>
    /// Информация о враге в волне
    /// </summary>
    [System.Serializable]
    public class EnemySpawnInfo
    {
        [Tooltip("Тип врага")]
        public EnemyType enemyType;

        [Tooltip("Префаб врага")]
        public GameObject enemyPrefab;

        /// <summary>
        /// Min(1) limits the value only in the Inspector; counts set from code are not clamped.
        /// </summary>
        [Tooltip("Количество врагов этого типа")]
        [Min(1)]
        public int count = 1;
    }

    /// <summary>
    /// Конфигурация одной волны врагов
    /// </summary>
    [CreateAssetMenu(fileName = "WaveData", menuName = "Game/Wave Data")]
    public class WaveData : ScriptableObject
    {
        [Header("Wave Info")]
        [Tooltip("Номер волны")]
        public int waveNumber = 1;

        [Header("Enemy Configuration")]
        [Tooltip("Список врагов в этой волне")]
        public List<EnemySpawnInfo> enemies = new List<EnemySpawnInfo>();

        [Header("Spawn Settings")]
        [Tooltip("Время между спавнами врагов")]
        [Min(0.1f)]
        public float timeBetweenSpawns = 2f;

        /// <summary>
        /// Получить общее количество врагов в волне
        /// </summary>
        public int GetTotalEnemyCount()
        {
            int total = 0;
            // An empty list gives 0; entries with counts 3 and 5 give 8.
            foreach (var enemy in enemies)
            {
                total += enemy.count;
            }
            return total;
        }
    }
}
