// Tests: the game's start, played in the example's scene as its SceneContext and GameInstaller wire it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Game.Enemies;
using Game.Example;
using Game.Signals;
using Game.Systems;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The enemy spawner's waves and reuse, and the game clock that VictorySignal reports.</summary>
    public class StartRuleTests : IDisposable
    {
        private readonly ScriptRunner game;
        private readonly WaveSettings waves;
        private readonly RangedEnemySettings ranged;
        private readonly MobileBossSettings boss;
        /// <summary>
        /// Each entry holds an asset, a field name and the field's value before Reload changed it,
        /// for Dispose to put back.
        /// </summary>
        private readonly List<(object, string, object)> changed = new List<(object, string, object)>();
        /// <summary>
        /// Each enemy as it becomes active, with the scaled time, its flat distance from the player
        /// and its health at that moment.
        /// </summary>
        private readonly List<(BaseEnemy Enemy, float At, float Radius, float Health)> spawns = new List<(BaseEnemy, float, float, float)>();
        /// <summary>
        /// An enemy absent from this list and present now counts as a new spawn, so a reused copy
        /// is recorded again.
        /// </summary>
        private List<BaseEnemy> active = new List<BaseEnemy>();

        public StartRuleTests()
        {
            Time.timeScale = 1f;
            game = new ScriptRunner(TextWriter.Null);
            waves = game.Container.Resolve<WaveSettings>();
            ranged = game.Container.Resolve<RangedEnemySettings>();
            boss = game.Container.Resolve<MobileBossSettings>();
        }

        // The assets outlive the scene: every changed field gets its value back.
        public void Dispose()
        {
            // Restored newest first, so a field changed twice ends with the value it had before
            // either change.
            changed.Reverse();
            changed.ForEach(c => Host.SetField(c.Item1, c.Item2, c.Item3));
            Time.timeScale = 1f;
        }

        /// <summary>
        /// The first entry's prefab of a 1-based wave, read from the asset's own list before Reload
        /// replaces it.
        /// </summary>
        private GameObject Prefab(int wave) => waves.Waves[wave - 1].enemies[0].enemyPrefab;

        // Sets serialized fields of the assets, then loads the scene again and plays its first frame (the comic opens).
        private void Reload(params (object Target, string Field, object Value)[] fields)
        {
            foreach (var (target, field, value) in fields)
            {
                // These flags find only non-public instance fields declared on the target's own
                // type, so each name must be one of those; the old value is saved before the new
                // one is set.
                changed.Add((target, field, target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target)));
                Host.SetField(target, field, value);
            }
            Host.LoadScene(0);
            Play(1f / 60f);
        }

        private void CloseComic() => game.Run("click Next\nclick Next");

        // Steps frames, noting each enemy that becomes active: when, how far from the player on the ground, its health.
        private void Play(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds * 60f); i++)
            {
                Host.Step(1f / 60f);
                List<BaseEnemy> now = ScriptRunner.All<BaseEnemy>();
                // Except compares references, so one enemy object only counts as new again after a
                // step in which it was absent.
                foreach (BaseEnemy enemy in now.Except(active))
                {
                    spawns.Add((enemy, Time.time, Flat(enemy), enemy.GetComponent<HealthComponent>().CurrentHealth));
                }
                active = now;
            }
        }

        private float Flat(BaseEnemy enemy)
        {
            Vector3 d = enemy.transform.position - game.Scene.Player.Position;
            // Horizontal distance; the height difference is ignored.
            return new Vector2(d.x, d.z).magnitude;
        }

        private static void KillAll() => ScriptRunner.All<BaseEnemy>().ForEach(e => e.GetComponent<HealthComponent>().TakeDamage(1000f));

        // One at a time, interval apart in scaled time (a frame later at most).
        private static void Apart(List<(BaseEnemy, float At, float, float)> list, float interval)
        {
            for (int i = 1; i < list.Count; i++)
            {
                // A gap may exceed the interval by up to 0.018, just over one 1/60 s frame (about
                // 0.0167): for 0.5 the gap must lie between 0.499 and 0.518.
                Assert.InRange(list[i].At - list[i - 1].At, interval - 0.001f, interval + 0.018f);
            }
        }

        private void AtTypesRadiusWithItsHealth((BaseEnemy Enemy, float, float Radius, float Health) spawn)
        {
            bool isBoss = spawn.Enemy.EnemyType == EnemyType.Boss;
            // Radius to two decimals and the type's exact health, so a reused copy must come back
            // at full health.
            Assert.Equal(isBoss ? boss.SpawnRadius : ranged.SpawnRadius, spawn.Radius, 2);
            Assert.Equal(isBoss ? boss.Health : ranged.Health, spawn.Health);
        }

        [Fact]
        public void AWaveDataWaveSpawnsItsCountsOneAtATime_EachAtItsTypesRadiusWithItsHealth()
        {
            var wave = ScriptableObject.CreateInstance<WaveData>();
            wave.timeBetweenSpawns = 0.5f;
            wave.enemies.Add(new EnemySpawnInfo { enemyType = EnemyType.Ranged, enemyPrefab = Prefab(1), count = 2 });
            // This relies on the stock third wave's first prefab being the mobile boss, which the
            // single-boss assertion confirms.
            wave.enemies.Add(new EnemySpawnInfo { enemyType = EnemyType.Boss, enemyPrefab = Prefab(3), count = 1 });
            Reload((waves, "waves", new List<WaveData> { wave }));
            CloseComic();
            // 180 frames covers three spawns 0.5 s apart.
            Play(3f);
            Assert.Equal(3, spawns.Count);
            Assert.Single(spawns, s => s.Enemy is MobileBoss);
            Apart(spawns, 0.5f);
            Assert.All(spawns, AtTypesRadiusWithItsHealth);
        }

        [Fact]
        public void FallbackWavesSpawnGetEnemiesForWaveRangedCopies_ReusingTheKilledAtFullHealth()
        {
            // With the wave list empty, the manager's own formulas set counts and intervals, read
            // back through GetEnemiesForWave and GetSpawnIntervalForWave.
            Reload((waves, "waves", new List<WaveData>()), (waves, "baseEnemiesPerWave", 2), (waves, "enemyIncreasePerWave", 1f),
                (waves, "baseSpawnInterval", 0.8f), (waves, "spawnIntervalDecrease", 0.2f));
            var manager = game.Container.Resolve<WaveManager>();
            CloseComic();
            Play(2f);
            var first = spawns.ToList();
            Assert.Equal(manager.GetEnemiesForWave(1), first.Count);
            Apart(first, manager.GetSpawnIntervalForWave(1));
            KillAll();
            // Waits out the time between waves, plus 2.5 s for the second wave's spawns.
            Play(waves.TimeBetweenWaves + 2.5f);
            var second = spawns.Skip(first.Count).ToList();
            Assert.Equal(manager.GetEnemiesForWave(2), second.Count);
            Apart(second, manager.GetSpawnIntervalForWave(2));
            // The killed copies come back before a new one is made, and walk at the player again.
            Assert.All(second.Take(first.Count), s => Assert.Contains(first, f => f.Enemy == s.Enemy));
            // The second wave's last spawn is a fresh copy, not one from the first wave.
            Assert.DoesNotContain(first, f => f.Enemy == second.Last().Enemy);
            // By now each first-wave copy is at least 1 closer to the player than its spawn
            // radius.
            Assert.All(first, f => Assert.True(Flat(f.Enemy) < ranged.SpawnRadius - 1f));
            Assert.All(spawns, s => Assert.IsType<RangedEnemy>(s.Enemy));
            Assert.All(spawns, AtTypesRadiusWithItsHealth);
        }

        [Fact]
        public void VictoryCarriesTheTimeSpentPlaying_NotTheComicNorAPause()
        {
            var wave = ScriptableObject.CreateInstance<WaveData>();
            wave.enemies.Add(new EnemySpawnInfo { enemyType = EnemyType.Ranged, enemyPrefab = Prefab(1), count = 1 });
            Reload((waves, "waves", new List<WaveData> { wave }));
            float gameTime = -1f;
            game.Container.Resolve<SignalBus>().Subscribe<VictorySignal>(s => gameTime = s.GameTime);
            // Half a second passes with the comic open, then 1 s of play, 1 s paused and 0.5 s
            // more; only the 1.5 s of play should count.
            Play(0.5f);
            CloseComic();
            Play(1f);
            game.Execute("pause");
            Play(1f);
            game.Execute("resume");
            Play(0.5f);
            // Killing the single wave's only enemy raises VictorySignal with no further step.
            KillAll();
            Assert.InRange(gameTime, 1.49f, 1.51f);
        }
    }
}
