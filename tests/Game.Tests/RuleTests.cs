/*
 * Checks game rules that need no collider setup: wave lookup and totals, HealthComponent through
 * EnemyHealth, the status effect manager, and the boss's shot patterns. For the status effects
 * this means their combinations, damage ticks, tints and freezing. A shared base class loads a
 * fresh empty scene and resets time scale before each test. Its Run turns seconds into 1/60 s
 * steps, so every timing assertion falls a frame count just before or after a rule's time.
 */
using System.Collections.Generic;
using Game.Enemies;
using Game.Systems;
using Game.Systems.StatusEffects;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Starts each rule test from an empty scene at normal time scale, stepped at 60 frames a second.</summary>
    public abstract class RuleTestBase
    {
        protected RuleTestBase()
        {
            Host.RegisterScene(99, () => { });
            Host.LoadScene(99);
            Time.timeScale = 1f;
        }

        /// <summary>
        /// Rounds to whole frames: 0.9 s is 54 steps and 0.9 + 0.2 s is 66, which brackets a
        /// one-second tick.
        /// </summary>
        protected static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds * 60f); i++)
            {
                Host.Step(1f / 60f);
            }
        }
    }

    /// <summary>WaveSettings' 1-based lookup and last wave, and WaveData's total.</summary>
    public class WaveRuleTests : RuleTestBase
    {
        [Fact]
        public void WaveLookupIsOneBasedAndNullPastTheList_AndLastWaveIsTheListsEnd()
        {
            var waves = new List<WaveData>();
            for (int i = 0; i < 3; i++)
            {
                waves.Add(ScriptableObject.CreateInstance<WaveData>());
            }
            var settings = ScriptableObject.CreateInstance<WaveSettings>();
            // Three waves: wave numbers 1 to 3 map to indices 0 to 2.
            Host.SetField(settings, "waves", waves);

            Assert.Same(waves[0], settings.GetWaveData(1));
            Assert.Same(waves[2], settings.GetWaveData(3));
            Assert.Null(settings.GetWaveData(4));
            Assert.False(settings.IsLastWave(2));
            Assert.True(settings.IsLastWave(3));
            // Any number at or past the count is last, but an empty list (below) has no last wave
            // at all.
            Assert.True(settings.IsLastWave(4));

            var empty = ScriptableObject.CreateInstance<WaveSettings>();
            Assert.Null(empty.GetWaveData(1));
            Assert.False(empty.IsLastWave(1));
        }

        [Fact]
        public void WaveTotalIsTheSumOfItsEntries()
        {
            var wave = ScriptableObject.CreateInstance<WaveData>();
            // An empty wave totals 0; the total adds the counts across entries whatever their
            // type, so 3 + 5 = 8.
            Assert.Equal(0, wave.GetTotalEnemyCount());
            wave.enemies.Add(new EnemySpawnInfo { enemyType = EnemyType.Ranged, count = 3 });
            wave.enemies.Add(new EnemySpawnInfo { enemyType = EnemyType.Boss, count = 5 });
            Assert.Equal(8, wave.GetTotalEnemyCount());
        }
    }

    /// <summary>HealthComponent's rules through the enemy's health.</summary>
    public class HealthRuleTests : RuleTestBase
    {
        /// <summary>
        /// Health starts at 100, as 30 damage leaving 70 shows.
        /// </summary>
        private static EnemyHealth NewHealth() => new GameObject("enemy").AddComponent<EnemyHealth>();

        [Fact]
        public void DamageClampsAtZeroAndDiesOnce_AndTheDeadAreNotHealed()
        {
            EnemyHealth health = NewHealth();
            int deaths = 0;
            health.OnDied += () => deaths++;

            health.TakeDamage(30f);
            Assert.Equal(70f, health.CurrentHealth);
            Assert.False(health.IsDead);
            // 500 drives health to 0, not below; the later damage and heal find the enemy dead and
            // change nothing, and OnDied fires for the first death only.
            health.TakeDamage(500f);
            health.TakeDamage(10f);
            health.Heal(50f);

            Assert.Equal(0f, health.CurrentHealth);
            Assert.True(health.IsDead);
            Assert.Equal(1, deaths);
        }

        [Fact]
        public void SetMaxHealthLowersWithoutHealing()
        {
            EnemyHealth health = NewHealth();
            health.TakeDamage(20f);

            // Raising the maximum from 100 to 200 leaves the current 80 alone; lowering it to 50
            // clamps the current down to 50.
            health.SetMaxHealth(200f);
            Assert.Equal(80f, health.CurrentHealth);
            health.SetMaxHealth(50f);
            Assert.Equal(50f, health.CurrentHealth);
            Assert.Equal(50f, health.MaxHealth);
        }

        [Fact]
        public void ReEnablingRevivesOnlyTheDead()
        {
            EnemyHealth health = NewHealth();
            health.TakeDamage(40f);
            // A live enemy keeps its 60 through disable and enable; a dead one comes back at the
            // full 100.
            health.gameObject.SetActive(false);
            health.gameObject.SetActive(true);
            Assert.Equal(60f, health.CurrentHealth);

            health.TakeDamage(100f);
            health.gameObject.SetActive(false);
            health.gameObject.SetActive(true);
            Assert.False(health.IsDead);
            Assert.Equal(100f, health.CurrentHealth);
        }
    }

    /// <summary>StatusEffectManager's interactions, damage, movement and tints on an enemy, frame by frame.</summary>
    public class StatusEffectRuleTests : RuleTestBase
    {
        /// <summary>
        /// Alpha 0.5 makes each tint visible as a product: every tint below has alpha 1, so alpha
        /// stays 0.5 while the color channels change.
        /// </summary>
        private static readonly Color Original = new Color(0.8f, 0.6f, 0.4f, 0.5f);

        // An enemy with a tinted sprite on a child, its health (100) and the manager at its defaults.
        private static StatusEffectManager NewEnemy(out EnemyHealth health, out SpriteRenderer sprite, bool moving = false)
        {
            var go = new GameObject("enemy");
            var child = new GameObject("sprite");
            child.transform.SetParent(go.transform);
            sprite = child.AddComponent<SpriteRenderer>();
            sprite.color = Original;
            if (moving)
            {
                go.AddComponent<NavMeshAgent>();
                go.AddComponent<RangedEnemyMovement>();
            }
            health = go.AddComponent<EnemyHealth>();
            // The manager is added last, so the health, the child's sprite and, when moving, the
            // agent and movement already exist when it is added.
            return go.AddComponent<StatusEffectManager>();
        }

        [Fact]
        public void WetAndFreezePutOutBurn_AndBurnIsRefusedWhileWetOrFrozen()
        {
            StatusEffectManager a = NewEnemy(out EnemyHealth healthA, out SpriteRenderer spriteA);
            a.ApplyEffect(StatusEffectType.Burn);
            // Wet on a burning enemy removes both effects and restores the untinted color.
            a.ApplyEffect(StatusEffectType.Wet);
            Assert.False(a.HasEffect(StatusEffectType.Burn));
            Assert.False(a.HasEffect(StatusEffectType.Wet));
            Assert.Equal(Original, spriteA.color);
            a.ApplyEffect(StatusEffectType.Wet);
            a.ApplyEffect(StatusEffectType.Burn);
            Assert.False(a.HasEffect(StatusEffectType.Burn));

            StatusEffectManager b = NewEnemy(out EnemyHealth healthB, out _);
            b.ApplyEffect(StatusEffectType.Burn);
            b.ApplyEffect(StatusEffectType.Freeze);
            Assert.False(b.HasEffect(StatusEffectType.Burn));
            Assert.False(b.HasEffect(StatusEffectType.Freeze));
            b.ApplyEffect(StatusEffectType.Freeze);
            b.ApplyEffect(StatusEffectType.Burn);
            Assert.False(b.HasEffect(StatusEffectType.Burn));

            // Wet (5 s) and freeze (4 s) outlast a burn's first ticks: no burn ever deals damage.
            Run(3.5f);
            Assert.True(a.HasEffect(StatusEffectType.Wet));
            Assert.True(b.HasEffect(StatusEffectType.Freeze));
            Assert.Equal(100f, healthA.CurrentHealth);
            Assert.Equal(100f, healthB.CurrentHealth);
        }

        [Fact]
        public void PlainHitOnWetAndWetOnFrozenDealTheirDamage()
        {
            StatusEffectManager a = NewEnemy(out EnemyHealth healthA, out _);
            // A plain hit (None) of 10 on a dry enemy deals nothing, and neither does applying Wet
            // with 10. Only the plain hit on the wet enemy deals its 10, and the wet stays.
            a.ApplyEffect(StatusEffectType.None, 10f);
            a.ApplyEffect(StatusEffectType.Wet, 10f);
            Assert.Equal(100f, healthA.CurrentHealth);
            a.ApplyEffect(StatusEffectType.None, 10f);
            Assert.Equal(90f, healthA.CurrentHealth);
            Assert.True(a.HasEffect(StatusEffectType.Wet));

            StatusEffectManager b = NewEnemy(out EnemyHealth healthB, out _);
            b.ApplyEffect(StatusEffectType.Freeze);
            // Wet on a frozen enemy deals its 7 and is used up, leaving the freeze.
            b.ApplyEffect(StatusEffectType.Wet, 7f);
            Assert.Equal(93f, healthB.CurrentHealth);
            Assert.False(b.HasEffect(StatusEffectType.Wet));
            Assert.True(b.HasEffect(StatusEffectType.Freeze));
        }

        [Fact]
        public void BurnTicksTwiceOverThreeSeconds_TintingOrangeUntilRemoved()
        {
            StatusEffectManager m = NewEnemy(out EnemyHealth health, out SpriteRenderer sprite);
            m.ApplyEffect(StatusEffectType.Burn);
            // The tint (1, 0.5, 0) turns (0.8, 0.6, 0.4, 0.5) into (0.8, 0.3, 0, 0.5).
            Assert.Equal(Original * new Color(1f, 0.5f, 0f), sprite.color);

            // There is no damage at 54 frames, 2 by 66 and 4 by 126, so ticks land at 1 s and 2 s.
            // The three-second burn ends before a third tick, so at 3.6 s health still reads 96
            // and the tint is gone.
            Run(0.9f);
            Assert.Equal(100f, health.CurrentHealth);
            Run(0.2f);
            Assert.Equal(98f, health.CurrentHealth);
            Run(1f);
            Assert.Equal(96f, health.CurrentHealth);
            Assert.True(m.HasEffect(StatusEffectType.Burn));
            Run(1.5f);
            Assert.Equal(96f, health.CurrentHealth);
            Assert.False(m.HasEffect(StatusEffectType.Burn));
            Assert.Equal(Original, sprite.color);
        }

        [Fact]
        public void PoisonStrikesOnceAfterItsDelay_TintingGreenUntilRemoved()
        {
            StatusEffectManager m = NewEnemy(out EnemyHealth health, out SpriteRenderer sprite);
            m.ApplyEffect(StatusEffectType.Poison);
            // Green tint gives (0, 0.6, 0, 0.5).
            Assert.Equal(Original * Color.green, sprite.color);

            // At 3.9 s nothing has happened; by 4.1 s the single 3-point strike has landed and the
            // effect is gone, and 4 s more change nothing.
            Run(3.9f);
            Assert.Equal(100f, health.CurrentHealth);
            Assert.True(m.HasEffect(StatusEffectType.Poison));
            Run(0.2f);
            Assert.Equal(97f, health.CurrentHealth);
            Assert.False(m.HasEffect(StatusEffectType.Poison));
            Assert.Equal(Original, sprite.color);
            Run(4f);
            Assert.Equal(97f, health.CurrentHealth);
        }

        [Fact]
        public void FreezeStopsTheAgentForFourSeconds_AndItsRemovalResumesIt()
        {
            StatusEffectManager m = NewEnemy(out _, out _, moving: true);
            NavMeshAgent agent = m.GetComponent<NavMeshAgent>();
            var player = new GameObject("player");
            player.transform.position = new Vector3(20f, 0f, 0f);
            m.GetComponent<RangedEnemyMovement>().SetTarget(player.transform);

            // The agent stops at once, and the enemy stays at the origin for 3.9 s though its
            // target is 20 away. By 4.1 s the freeze is gone and the agent runs again, and half a
            // second later the enemy has moved toward +x.
            m.ApplyEffect(StatusEffectType.Freeze);
            Assert.True(agent.isStopped);
            Run(3.9f);
            Assert.True(agent.isStopped);
            Assert.Equal(Vector3.zero, m.transform.position);
            Run(0.2f);
            Assert.False(m.HasEffect(StatusEffectType.Freeze));
            Assert.False(agent.isStopped);
            Run(0.5f);
            Assert.True(m.transform.position.x > 0f);
        }
    }

    /// <summary>The boss's targeted burst fan and spiral directions.</summary>
    public class BossPatternRuleTests : RuleTestBase
    {
        /// <summary>
        /// Heading about y in degrees: 0 along +z, 90 along +x.
        /// </summary>
        private static float Yaw(Vector3 d) => System.MathF.Atan2(d.x, d.z) * 180f / System.MathF.PI;

        [Fact]
        public void TargetedBurstFansEvenlyAcrossTwiceTheSpreadAroundTheFlatAim()
        {
            var pattern = ScriptableObject.CreateInstance<TargetedBurstPattern>();
            Host.SetField(pattern, "projectileCount", 5);
            var from = new Vector3(1f, 2f, 1f);
            var target = new GameObject("player").transform;
            // The flat aim from (1,2,1) to (4,9,4) is (3,0,3), heading 45°; the 7-unit rise is
            // dropped.
            target.position = new Vector3(4f, 9f, 4f);
            var shots = new List<(Vector3 at, Vector3 dir)>();

            pattern.Execute(from, target, (at, dir) => shots.Add((at, dir)));

            Assert.Equal(5, shots.Count);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(from, shots[i].at);
                Assert.Equal(0f, shots[i].dir.y, 4);
                Assert.Equal(1f, shots[i].dir.magnitude, 4);
                // Five shots 15° apart from 15° to 75° span 30° either side of the aim over count
                // − 1 = 4 gaps.
                Assert.Equal(15f + 15f * i, Yaw(shots[i].dir), 3);
            }

            Host.SetField(pattern, "projectileCount", 1);
            shots.Clear();
            pattern.Execute(from, target, (at, dir) => shots.Add((at, dir)));
            Assert.Single(shots);
            // A single shot makes no fan; it goes straight along the 45° aim.
            Assert.Equal(45f, Yaw(shots[0].dir), 3);
        }

        [Fact]
        public void SpiralShootsOneAtATimeTurning18DegreesEachShot()
        {
            var pattern = ScriptableObject.CreateInstance<SpiralPattern>();
            var target = new GameObject("boss").AddComponent<EnemyHealth>().transform;
            var dirs = new List<Vector3>();

            // The first shot fires inside Execute; 3 frames later there is none more, and by 63
            // frames there are eight, turning 18° each from heading 0.
            pattern.Execute(Vector3.zero, target, (at, dir) => dirs.Add(dir));
            Assert.Single(dirs);
            Run(0.05f);
            Assert.Single(dirs);
            Run(1f);

            Assert.Equal(8, dirs.Count);
            for (int i = 0; i < 8; i++)
            {
                Assert.Equal(0f, dirs[i].y, 4);
                Assert.Equal(18f * i, Yaw(dirs[i]), 3);
            }
        }
    }
}
