/*
 * Runs a boss enemy that, each frame while alive, adds the frame time to two timers: one asks the
 * attached MobileBossMovement for a dash or teleport, the other fires an attack pattern once the
 * configured cooldown has passed. Patterns come from the injected settings, either picked at
 * random or taken in turn, and are handed SpawnProjectile as a callback, so each pattern picks the
 * positions and directions while every projectile carries the boss's damage, speed and looks. On
 * death it halts movement and publishes a death signal with the score before running the base
 * death handling. ResetForPool clears the timers and the pattern index so a reused instance starts
 * fresh.
 */
using UnityEngine;
using Zenject;
using Game.Player;
using Game.Signals;
using Game.Weapons;

namespace Game.Enemies
{
    /// <summary>
    /// Mobile Boss enemy that combines movement (dash/teleport) with projectile attack patterns.
    /// Extends BaseEnemy and uses composition with MobileBossMovement for movement logic.
    /// </summary>
    public class MobileBoss : BaseEnemy
    {
        [Inject] private readonly MobileBossSettings _settings;
        [Inject] private readonly SignalBus _signalBus;

        private MobileBossMovement _movement;
        private float _attackTimer;
        private float _movementTimer;
        private int _patternIndex;

        public override EnemyType EnemyType => EnemyType.Boss;

        protected override void Awake()
        {
            base.Awake();
            _movement = GetComponent<MobileBossMovement>();
        }

        private void Update()
        {
            if (_health.IsDead) return;

            // Update timers
            _movementTimer += Time.deltaTime;
            _attackTimer += Time.deltaTime;

            // Movement logic
            if (_movement.CanMove() && _movementTimer >= 1f) // Check every second
            {
                _movement.PerformMovement();
                // The timer resets only after a move, so while CanMove is false it keeps growing
                // and the boss moves on the first frame the component allows it.
                _movementTimer = 0f;
            }

            // Attack logic
            if (_attackTimer >= _settings.AttackCooldown)
            {
                ExecuteAttack();
                // Setting the timer to zero drops any overshoot, so with a 2.5 s cooldown at 60
                // fps shots land slightly more than 2.5 s apart.
                _attackTimer = 0f;
            }
        }

        public override void Initialize(PlayerController player)
        {
            base.Initialize(player);

            // GetComponent in Awake returns null when no movement component is attached, so the
            // boss then attacks but never moves.
            if (_movement != null)
            {
                _movement.SetTarget(player.transform);
            }
        }

        private void ExecuteAttack()
        {
            // _playerTarget is set by the base Initialize, so before that call the attack timer
            // still resets but nothing fires.
            if (_playerTarget == null) return;

            var pattern = GetNextPattern();
            if (pattern != null)
            {
                pattern.Execute(transform.position, _playerTarget.transform, SpawnProjectile);
            }
        }

        private BossAttackPattern GetNextPattern()
        {
            if (_settings.AttackPatterns == null || _settings.AttackPatterns.Length == 0)
            {
                Debug.LogWarning("[MobileBoss] No attack patterns configured!");
                return null;
            }

            if (_settings.RandomizePatterns)
            {
                // The integer overload of Random.Range excludes its upper bound, so every index
                // from 0 to Length - 1 can be drawn.
                return _settings.AttackPatterns[Random.Range(0, _settings.AttackPatterns.Length)];
            }
            else
            {
                // Cycle through patterns in order
                var pattern = _settings.AttackPatterns[_patternIndex];
                // Wraps the index, so with three patterns the order is 0, 1, 2, 0 and so on.
                _patternIndex = (_patternIndex + 1) % _settings.AttackPatterns.Length;
                return pattern;
            }
        }

        private void SpawnProjectile(Vector3 position, Vector3 direction)
        {
            var projectile = EnemyProjectile.Pool.Spawn(
                position,
                direction,
                _settings.ProjectileDamage,
                _settings.ProjectileSpeed
            );

            if (projectile != null)
            {
                projectile.SetVisuals(_settings.ProjectileSprite, _settings.ProjectileTrailColor);
            }
        }

        protected override void OnDied()
        {
            // Stop movement
            if (_movement != null)
            {
                _movement.Stop();
            }

            // Fire death signal
            _signalBus.Fire(new EnemyDeathSignal(transform.position, _settings.ScoreValue));

            // Call base class death behavior (returns to pool)
            base.OnDied();
        }

        public override void ResetForPool()
        {
            base.ResetForPool();

            _attackTimer = 0f;
            _movementTimer = 0f;
            // Restarting at index zero makes a respawned boss begin again with the first pattern
            // when patterns are not randomized.
            _patternIndex = 0;

            if (_movement != null)
            {
                _movement.ResetMovement();
            }
        }
    }
}
