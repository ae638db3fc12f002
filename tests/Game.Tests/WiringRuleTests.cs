/*
 * Builds a Zenject container the way the game's installer does and checks, through the public
 * surface only, how GameManager, WaveManager, PlayerHealth and ObjectPoolSystem react to signals
 * and simulated time. Wire and Start create and initialize the two managers, Frames advances the
 * clock in quarter-second steps and ticks them, and Kill fires enemy deaths on the shared
 * SignalBus. Subscribers that must see the first wave start are attached before Start, because
 * initialization already fires it. Time.timeScale is static Unity state, so every test resets it
 * through Wire.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game.Player;
using Game.Signals;
using Game.Systems;
using Game.Weapons;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>Rules of GameManager, WaveManager, PlayerHealth and ObjectPoolSystem, wired by a container as the game's installer does.</summary>
    public class WiringRuleTests
    {
        /// <summary>
        /// Builds WaveSettings through Host.SetField, one WaveData per array with one
        /// EnemySpawnInfo per count; with no arrays the wave list is empty and the per-wave
        /// fallback applies. timeBetweenWaves is fixed at one second, which is four Frames.
        /// </summary>
        private static WaveSettings Waves(int perWave, float increase, params int[][] waves)
        {
            var settings = ScriptableObject.CreateInstance<WaveSettings>();
            var list = new List<WaveData>();
            foreach (int[] counts in waves)
            {
                var data = ScriptableObject.CreateInstance<WaveData>();
                foreach (int count in counts)
                {
                    data.enemies.Add(new EnemySpawnInfo { count = count });
                }
                list.Add(data);
            }
            Host.SetField(settings, "waves", list);
            Host.SetField(settings, "baseEnemiesPerWave", perWave);
            Host.SetField(settings, "enemyIncreasePerWave", increase);
            Host.SetField(settings, "timeBetweenWaves", 1f);
            return settings;
        }

        // Clean scene, then the installer's signals and bindings of the two managers.
        private static DiContainer Wire(WaveSettings waves)
        {
            Host.RegisterScene(99, () => { });
            Host.LoadScene(99);
            // Reset because a paused game from an earlier test leaves timeScale at 0, and that
            // would stop the clock every later test reads.
            Time.timeScale = 1f;
            var container = new DiContainer();
            // The tests fire and subscribe to the signals declared below on the bus this installs.
            SignalBusInstaller.Install(container);
            container.DeclareSignal<EnemyDeathSignal>();
            container.DeclareSignal<PlayerDeathSignal>();
            container.DeclareSignal<PlayerShotSignal>();
            container.DeclareSignal<VictorySignal>();
            container.DeclareSignal<WaveStartSignal>();
            container.DeclareSignal<WaveEndSignal>();
            container.DeclareSignal<GameOverSignal>();
            container.BindInstance(waves);
            container.BindInterfacesAndSelfTo<GameManager>().AsSingle();
            container.BindInterfacesAndSelfTo<WaveManager>().AsSingle();
            return container;
        }

        // Initialize in binding order, as the SceneContext does.
        private static (GameManager, WaveManager) Start(DiContainer container)
        {
            // A bare DiContainer does not run IInitializable, so both managers are initialized by
            // hand with GameManager first. WaveManager's Initialize already starts wave 1.
            var game = container.Resolve<GameManager>();
            var waves = container.Resolve<WaveManager>();
            game.Initialize();
            waves.Initialize();
            return (game, waves);
        }

        // One frame of a quarter second: the installer's clock, then the SceneContext's Tick.
        private static void Frames(int count, GameManager game, WaveManager waves)
        {
            for (int i = 0; i < count; i++)
            {
                // Host.Step sets Time.deltaTime before it is read on the next line; the
                // null-conditional calls let the PlayerHealth tests advance only the clock.
                Host.Step(0.25f);
                game?.UpdateGameTime(Time.deltaTime);
                waves?.Tick();
            }
        }

        private static void Kill(SignalBus bus, int count, int score = 10)
        {
            for (int i = 0; i < count; i++)
            {
                bus.Fire(new EnemyDeathSignal(Vector3.zero, score));
            }
        }

        [Fact]
        public void GameManager_CountsKillsAndScore_AndPlayerDeathEndsTheGame()
        {
            var container = Wire(Waves(10, 2f));
            var bus = container.Resolve<SignalBus>();
            var overs = new List<GameOverSignal>();
            bus.Subscribe<GameOverSignal>(overs.Add);
            var (game, _) = Start(container);
            var scores = new List<int>();
            // The handler receives the running total, so two kills worth 10 and 25 give 10 then
            // 35.
            game.OnScoreChanged += scores.Add;

            Kill(bus, 1, 10);
            Kill(bus, 1, 25);
            Assert.Equal((2, 35), (game.EnemiesKilled, game.Score));
            Assert.Equal(new[] { 10, 35 }, scores);

            bus.Fire<PlayerDeathSignal>();
            Assert.Equal(GameState.GameOver, game.CurrentState);
            Assert.Equal(35, Assert.Single(overs).FinalScore);
        }

        [Fact]
        public void GameManager_PausesOnlyFromPlaying_ClockRunsOnlyWhilePlaying_RestartResets()
        {
            var container = Wire(Waves(10, 2f));
            var bus = container.Resolve<SignalBus>();
            var (game, _) = Start(container);
            var states = new List<GameState>();
            game.OnStateChanged += states.Add;

            // The second PauseGame below adds no state change and the paused UpdateGameTime adds
            // no time, so only Paused and Playing are recorded and GameTime stays 1.
            game.UpdateGameTime(1f);
            game.PauseGame();
            Assert.Equal((GameState.Paused, 0f), (game.CurrentState, Time.timeScale));
            game.PauseGame();
            game.UpdateGameTime(1f);
            Assert.Equal(1f, game.GameTime);
            game.ResumeGame();
            Assert.Equal((GameState.Playing, 1f), (game.CurrentState, Time.timeScale));
            Assert.Equal(new[] { GameState.Paused, GameState.Playing }, states);

            Kill(bus, 2);
            game.PauseGame();
            // Restart from Paused clears score, kills and clock and puts timeScale back to 1.
            game.RestartGame();
            Assert.Equal((0, 0, 0f, GameState.Playing, 1f), (game.Score, game.EnemiesKilled, game.GameTime, game.CurrentState, Time.timeScale));

            // After game over, pause and resume are ignored and the clock no longer runs; GameTime
            // is 0 because the restart above cleared it.
            bus.Fire<PlayerDeathSignal>();
            game.PauseGame();
            game.ResumeGame();
            game.UpdateGameTime(1f);
            Assert.Equal((GameState.GameOver, 1f, 0f), (game.CurrentState, Time.timeScale, game.GameTime));
        }

        [Fact]
        public void GameOverSignal_ReportsTheWavesCompletedAtDeath_NotTheKills()
        {
            // Two enemies per wave with no growth: two kills end wave 1, four frames reach the
            // one-second delay and start wave 2, and two of the next three kills end it, so 5
            // kills but 2 completed waves.
            var container = Wire(Waves(2, 0f));
            var bus = container.Resolve<SignalBus>();
            var overs = new List<GameOverSignal>();
            bus.Subscribe<GameOverSignal>(overs.Add);
            var (game, waves) = Start(container);

            Kill(bus, 2);
            Frames(4, game, waves);
            Kill(bus, 3);
            Assert.Equal(2, waves.CurrentWave);

            bus.Fire<PlayerDeathSignal>();
            Assert.Equal(2, Assert.Single(overs).WavesCompleted);
        }

        [Fact]
        public void WaveManager_RunsTheConfiguredWaves_WithTheirDelay_ThenVictory()
        {
            var settings = Waves(10, 2f, new[] { 2, 1 }, new[] { 2 });
            var container = Wire(settings);
            var bus = container.Resolve<SignalBus>();
            // Subscribed before Start, since wave 1's start signal fires during initialization.
            var starts = new List<WaveStartSignal>();
            var ends = new List<int>();
            var wins = new List<VictorySignal>();
            bus.Subscribe<WaveStartSignal>(starts.Add);
            bus.Subscribe<WaveEndSignal>(s => ends.Add(s.WaveNumber));
            bus.Subscribe<VictorySignal>(wins.Add);
            var (game, waves) = Start(container);

            Assert.Equal(1, Assert.Single(starts).WaveNumber);
            Assert.Equal(settings.Waves[0].enemies, starts[0].Enemies);
            // Wave 1 holds counts 2 and 1, so 3 enemies.
            Assert.Equal(3, waves.EnemiesRemaining);
            Kill(bus, 2);
            Assert.Equal((1, true), (waves.EnemiesRemaining, waves.IsWaveActive));
            Assert.Empty(ends);
            Kill(bus, 1);
            Assert.Equal(new[] { 1 }, ends);
            Assert.False(waves.IsWaveActive);

            // Three frames are 0.75 s, short of the one-second delay; the fourth reaches it.
            Frames(3, game, waves);
            Assert.Single(starts);
            Frames(1, game, waves);
            Assert.Equal(2, starts[1].WaveNumber);
            Assert.Equal(settings.Waves[1].enemies, starts[1].Enemies);
            Assert.Equal((2, true), (waves.EnemiesRemaining, waves.IsWaveActive));

            Kill(bus, 2, 5);
            Assert.Equal(new[] { 1, 2 }, ends);
            VictorySignal win = Assert.Single(wins);
            // Score is 3 × 10 + 2 × 5 = 40 from 5 kills, and the clock ran for 4 frames of 0.25 s
            // before the last wave ended.
            Assert.Equal((40, 5, 1f), (win.FinalScore, win.EnemiesKilled, win.GameTime));
            Assert.Equal(GameState.Victory, game.CurrentState);
            // After victory, further frames start no wave.
            Frames(8, game, waves);
            Assert.Equal(2, starts.Count);
        }

        [Fact]
        public void WaveManager_WithoutWaveData_UsesTheFallbackCountAndSpawnIntervalFloor()
        {
            var settings = Waves(4, 2.4f);
            Host.SetField(settings, "minSpawnInterval", 0.75f);
            var container = Wire(settings);
            var bus = container.Resolve<SignalBus>();
            var starts = new List<WaveStartSignal>();
            var wins = new List<VictorySignal>();
            bus.Subscribe<WaveStartSignal>(starts.Add);
            bus.Subscribe<VictorySignal>(wins.Add);
            var (game, waves) = Start(container);

            // With no WaveData the start signal carries null enemies and the count comes from the
            // fallback.
            Assert.Null(Assert.Single(starts).Enemies);
            Assert.Equal(4, waves.EnemiesRemaining);
            Kill(bus, 4);
            Frames(4, game, waves);
            // The asserted counts fit base plus increase times (wave − 1), rounded to nearest: 4 +
            // 2.4 = 6.4 gives 6 and 4 + 4.8 = 8.8 gives 9. With no wave list no victory follows.
            Assert.Equal((2, 6), (waves.CurrentWave, waves.EnemiesRemaining));
            Assert.Equal(9, waves.GetEnemiesForWave(3));
            Assert.Empty(wins);

            Assert.Equal(1.1f, waves.GetSpawnIntervalForWave(10), 4);
            // At wave 16 the interval would drop below the configured minimum, so it is held at
            // 0.75.
            Assert.Equal(0.75f, waves.GetSpawnIntervalForWave(16), 4);
        }

        private static (PlayerHealth, SignalBus) Player()
        {
            var container = Wire(Waves(10, 2f));
            var settings = ScriptableObject.CreateInstance<PlayerSettings>();
            Host.SetField(settings, "maxHearts", 3);
            Host.SetField(settings, "heartRegenerationInterval", 2f);
            Host.SetField(settings, "invulnerabilityTime", 0.5f);
            container.BindInstance(settings);
            // PlayerHealth is a component, so it is created on a GameObject and given its
            // dependencies by Inject rather than Resolve.
            var health = new GameObject("Player").AddComponent<PlayerHealth>();
            container.Inject(health);
            return (health, container.Resolve<SignalBus>());
        }

        [Fact]
        public void PlayerHealth_LosesOneHeartPerHit_IsInvulnerableAfter_AndRegeneratesOneHeartPerInterval()
        {
            var (health, _) = Player();

            // Any damage above zero costs exactly one heart and starts 0.5 s of invulnerability,
            // so the hit after one 0.25 s frame is ignored and the hit after the second frame
            // lands.
            health.TakeDamage(100f);
            Assert.Equal((2, true), (health.CurrentHearts, health.IsInvulnerable));
            Frames(1, null, null);
            health.TakeDamage(1f);
            Assert.Equal(2, health.CurrentHearts);
            Frames(1, null, null);
            health.TakeDamage(0.1f);
            Assert.Equal(1, health.CurrentHearts);

            // Eight quarter-second frames after the last hit make the two-second regeneration
            // interval; seven are not enough. Regeneration stops at maxHearts.
            Frames(7, null, null);
            Assert.Equal(1, health.CurrentHearts);
            Frames(1, null, null);
            Assert.Equal(2, health.CurrentHearts);
            Frames(7, null, null);
            Assert.Equal(2, health.CurrentHearts);
            Frames(1, null, null);
            Assert.Equal(3, health.CurrentHearts);
            Frames(16, null, null);
            Assert.Equal(3, health.CurrentHearts);
        }

        [Fact]
        public void PlayerHealth_DeathFiresTheSignal_BlocksHealing_AndReEnablingRevives()
        {
            var (health, bus) = Player();
            int deaths = 0;
            bus.Subscribe<PlayerDeathSignal>(() => deaths++);

            for (int hit = 0; hit < 3; hit++)
            {
                health.TakeDamage(1f);
                // Two frames are the 0.5 s invulnerability, so each of the three hits lands.
                Frames(2, null, null);
            }
            Assert.Equal((0, true, 1), (health.CurrentHearts, health.IsDead, deaths));
            health.TakeDamage(1f);
            health.RestoreHeart();
            // Once dead, further damage, RestoreHeart and three seconds of regeneration leave the
            // hearts at 0, and the death signal is not fired again.
            Frames(12, null, null);
            Assert.Equal((0, 1), (health.CurrentHearts, deaths));

            health.gameObject.SetActive(false);
            // Disabling and re-enabling the object restores full hearts and clears death.
            health.gameObject.SetActive(true);
            Assert.Equal((3, false), (health.CurrentHearts, health.IsDead));
        }

        [Fact]
        public void ObjectPoolSystem_UnknownType_LogsAnErrorAndGivesNull()
        {
            var log = new StringWriter();
            TextWriter console = Console.Out;
            // The error log is read from console output, so Console.Out is swapped and restored in
            // finally, so later tests write to the real console even if Spawn throws.
            Console.SetOut(log);
            try
            {
                // No pool is registered for Projectile on a fresh ObjectPoolSystem, so Spawn
                // returns null and logs an error naming the type.
                Assert.Null(new ObjectPoolSystem().Spawn<Projectile>());
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("[Error]", log.ToString());
            Assert.Contains(typeof(Projectile).FullName, log.ToString());
        }
    }
}
