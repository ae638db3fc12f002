/*
 * Turns each wave-start signal into a queue with one entry per enemy, then releases at most one
 * entry per frame on a countdown, placing the enemy at the settings' spawn radius around the
 * player. Initialize clears and refills the static enemy projectile pool and subscribes, and it
 * has to run before WaveManager raises wave 1; Dispose drops the subscription. Enemies are kept
 * per prefab: an inactive copy is moved and reactivated before any new one is instantiated through
 * the container, and every spawn, old or new, gets its maximum health set, a pool reset and the
 * player assigned, in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Game.Player;
using Game.Signals;
using Game.Systems;
using Game.Weapons;

namespace Game.Enemies
{
    /// <summary>
    /// Spawns each wave's enemies one at a time around the player and reuses the dead ones.
    /// </summary>
    public class EnemySpawner : IInitializable, ITickable, IDisposable
    {
        private readonly SignalBus signalBus;
        private readonly WaveManager waveManager;
        private readonly RangedEnemySettings rangedSettings;
        private readonly MobileBossSettings bossSettings;
        private readonly PlayerController player;
        private readonly DiContainer container;
        private readonly GameObject fallbackEnemyPrefab;
        private readonly EnemyProjectile enemyProjectilePrefab;

        /// <summary>
        /// Each entry is one enemy together with the delay to wait after spawning it. A wave of 3
        /// ranged enemies at 1 s adds three entries.
        /// </summary>
        private readonly Queue<(EnemySpawnInfo info, float interval)> pending = new Queue<(EnemySpawnInfo, float)>();
        /// <summary>
        /// Copies are never removed, so a prefab's list only grows, up to the most of that prefab
        /// alive at once.
        /// </summary>
        private readonly Dictionary<GameObject, List<BaseEnemy>> spawned = new Dictionary<GameObject, List<BaseEnemy>>();
        /// <summary>
        /// Starts at 0 and keeps falling while the queue is empty, so the first enemy of each new
        /// wave appears on the next tick.
        /// </summary>
        private float spawnTimer;

        public EnemySpawner(SignalBus signalBus, WaveManager waveManager, RangedEnemySettings rangedSettings,
            MobileBossSettings bossSettings, PlayerController player, DiContainer container,
            GameObject fallbackEnemyPrefab, EnemyProjectile enemyProjectilePrefab)
        {
            this.signalBus = signalBus;
            this.waveManager = waveManager;
            this.rangedSettings = rangedSettings;
            this.bossSettings = bossSettings;
            this.player = player;
            this.container = container;
            this.fallbackEnemyPrefab = fallbackEnemyPrefab;
            this.enemyProjectilePrefab = enemyProjectilePrefab;
        }

        /// <summary>
        /// Subscribes before WaveManager starts wave 1; the static enemy projectile pool outlives
        /// a scene reload, so its destroyed copies are dropped first.
        /// </summary>
        public void Initialize()
        {
            EnemyProjectile.Pool.Clear();
            EnemyProjectile.Pool.Initialize(enemyProjectilePrefab);
            signalBus.Subscribe<WaveStartSignal>(OnWaveStart);
        }

        public void Dispose()
        {
            signalBus.TryUnsubscribe<WaveStartSignal>(OnWaveStart);
        }

        private void OnWaveStart(WaveStartSignal signal)
        {
            // Without an enemy list, the count and interval come from WaveManager and the fallback
            // prefab is used as a ranged enemy.
            if (signal.Enemies != null)
            {
                float interval = waveManager.GetWaveData(signal.WaveNumber).timeBetweenSpawns;
                foreach (var info in signal.Enemies)
                {
                    for (int i = 0; i < info.count; i++)
                    {
                        pending.Enqueue((info, interval));
                    }
                }
            }
            else
            {
                var info = new EnemySpawnInfo { enemyType = EnemyType.Ranged, enemyPrefab = fallbackEnemyPrefab };
                float interval = waveManager.GetSpawnIntervalForWave(signal.WaveNumber);
                for (int i = 0; i < waveManager.GetEnemiesForWave(signal.WaveNumber); i++)
                {
                    pending.Enqueue((info, interval));
                }
            }
        }

        /// <summary>
        /// The first enemy of a wave appears at once, each next one an interval later.
        /// </summary>
        public void Tick()
        {
            spawnTimer -= Time.deltaTime;
            // Even if the timer is far below zero, only one enemy spawns per frame.
            if (pending.Count == 0 || spawnTimer > 0f)
                return;

            var next = pending.Dequeue();
            Spawn(next.info);
            // At 60 frames a second with a 1 s interval, the next enemy appears about 60 ticks
            // later.
            spawnTimer = next.interval;
        }

        private void Spawn(EnemySpawnInfo info)
        {
            bool isBoss = info.enemyType == EnemyType.Boss;
            // Ranged enemies appear 9 units away in this example's settings, the boss 7.
            float radius = isBoss ? bossSettings.SpawnRadius : rangedSettings.SpawnRadius;
            float health = isBoss ? bossSettings.Health : rangedSettings.Health;

            Vector2 offset = UnityEngine.Random.insideUnitCircle.normalized * radius;
            Vector3 position = player.Position + new Vector3(offset.x, 0f, offset.y);

            if (!spawned.TryGetValue(info.enemyPrefab, out var copies))
            {
                copies = new List<BaseEnemy>();
                spawned[info.enemyPrefab] = copies;
            }

            // The null test skips copies that have been destroyed.
            BaseEnemy enemy = copies.Find(copy => copy != null && !copy.gameObject.activeSelf);
            if (enemy != null)
            {
                enemy.transform.position = position;
                enemy.gameObject.SetActive(true);
            }
            else
            {
                enemy = container.InstantiatePrefab(info.enemyPrefab).GetComponent<BaseEnemy>();
                enemy.transform.position = position;
                copies.Add(enemy);
            }

            // Health is set before ResetForPool, and Initialize runs last with the player.
            enemy.GetComponent<HealthComponent>().SetMaxHealth(health);
            enemy.ResetForPool();
            enemy.Initialize(player);
        }
    }
}
