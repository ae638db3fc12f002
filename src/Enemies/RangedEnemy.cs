using UnityEngine;
using Zenject;
using Game.Player;
using Game.Signals;
using Game.Weapons;

namespace Game.Enemies
{
    /// <summary>
    /// Ranged enemy that keeps distance from player and shoots projectiles.
    /// Only fires when line of sight to player is clear.
    /// </summary>
    public class RangedEnemy : BaseEnemy
    {
        [Inject] private readonly RangedEnemySettings _settings;
        [Inject] private readonly SignalBus _signalBus;

        [Header("Shooting")]
        [SerializeField] private Transform firePoint;

        private RangedEnemyMovement _movement;
        private float _fireTimer;

        public override EnemyType EnemyType => EnemyType.Ranged;

        protected override void Awake()
        {
            base.Awake();
            _movement = GetComponent<RangedEnemyMovement>();

            // Without an assigned fire point, shots come from the enemy's own position.
            if (firePoint == null)
            {
                // Default to enemy position if no fire point set
                firePoint = transform;
            }
        }

        private void Update()
        {
            // Don't shoot or move if dead
            if (_health.IsDead)
            {
                return;
            }

            // Keep sprite rotation at zero (NavMeshAgent might affect it)
            transform.rotation = Quaternion.Euler(0, 0, 0);

            // Check if can shoot (in range)
            if (_movement != null && _movement.IsInShootingRange())
            {
                // Increment fire timer
                _fireTimer += Time.deltaTime;
                // A fire rate of 0 gives an infinite interval and the enemy never fires; 2 gives
                // 0.5 s.
                float fireInterval = 1f / _settings.FireRate;

                // Check if ready to fire
                if (_fireTimer >= fireInterval)
                {
                    TryShoot();
                    // The timer resets even when TryShoot is blocked, so the next attempt waits a
                    // full interval.
                    _fireTimer = 0f;
                }
            }
            else
            {
                // Reset timer when not in range (prevents spam when re-entering range)
                _fireTimer = 0f;
            }
        }

        public override void Initialize(PlayerController player)
        {
            base.Initialize(player);

            // Set player as movement target
            if (_movement != null)
            {
                _movement.SetTarget(player.transform);
            }
        }

        private void TryShoot()
        {
            if (_playerTarget == null) return;

            // Only shoot if has clear line of sight to player
            if (!_movement.HasLineOfSight()) return;

            // Calculate direction to player
            Vector3 direction = (_playerTarget.transform.position - firePoint.position).normalized;

            // Spawn projectile from pool with configured settings
            EnemyProjectile projectile = EnemyProjectile.Pool.Spawn(
                firePoint.position,
                direction,
                _settings.ProjectileDamage,
                _settings.ProjectileSpeed
            );

            // Apply custom visuals if projectile was spawned successfully
            if (projectile != null)
            {
                projectile.SetVisuals(_settings.ProjectileSprite, _settings.ProjectileTrailColor);
            }
        }

        protected override void OnDied()
        {
            // Stop NavMeshAgent immediately
            _movement.Stop();

            // Fire death signal (for score, UI, etc.)
            _signalBus.Fire(new EnemyDeathSignal(transform.position, _settings.ScoreValue));

            // Call base class death behavior (returns to pool)
            base.OnDied();
        }

        public override void ResetForPool()
        {
            base.ResetForPool();

            _fireTimer = 0f;

            // Resume NavMeshAgent
            if (_movement != null)
            {
                // Only effective once the agent is active again; on an inactive object the stopped
                // flag stays set.
                _movement.Resume();
            }
        }
    }
}
