using UnityEngine;
using Zenject;
using DG.Tweening;

namespace Game.Enemies
{
    /// <summary>
    /// Handles movement logic for MobileBoss enemy.
    /// Uses DOTween for dash animations and direct position changes for teleport.
    /// </summary>
    public class MobileBossMovement : MonoBehaviour
    {
        [Inject] private readonly MobileBossSettings _settings;

        [Header("Visual Effects")]
        [SerializeField] private TrailRenderer trailRenderer;
        [SerializeField] private ParticleSystem teleportEffect;

        private Transform _target;
        private Collider _collider;
        private bool _isMoving;
        private float _movementCooldown;
        private MovementType _lastMovementType;
        private int _movementCounter;

        /// <summary>
        /// Trail emission starts off so only a dash draws a trail.
        /// </summary>
        private void Awake()
        {
            _collider = GetComponent<Collider>();
            if (trailRenderer != null)
            {
                trailRenderer.emitting = false;
            }
        }

        private void Update()
        {
            // Keep sprite rotation at zero (same as BaseEnemy)
            transform.rotation = Quaternion.Euler(0, 0, 0);

            // Update movement cooldown
            if (_movementCooldown > 0)
            {
                // Counts down past zero; CanMove only needs it at or below zero.
                _movementCooldown -= Time.deltaTime;
            }
        }

        public void SetTarget(Transform target)
        {
            _target = target;
        }

        /// <summary>
        /// Check if the boss can currently move (not in cooldown and not already moving).
        /// </summary>
        public bool CanMove()
        {
            // Refuses while a dash tween runs, while cooled down, or before a target is set.
            return !_isMoving && _movementCooldown <= 0 && _target != null;
        }

        /// <summary>
        /// Perform a movement action based on the configured MovementChoice.
        /// </summary>
        public void PerformMovement()
        {
            if (!CanMove()) return;

            MovementType chosenType = ChooseMovementType();

            if (chosenType == MovementType.Teleport)
            {
                Teleport();
            }
            else
            {
                Dash();
            }

            // Recorded after the move so Alternate picks the other type next time.
            _lastMovementType = chosenType;
            _movementCounter++;
        }

        /// <summary>
        /// Choose movement type efficiently without LINQ (avoids GC allocations).
        /// </summary>
        private MovementType ChooseMovementType()
        {
            var choice = _settings.MovementChoice;

            switch (choice)
            {
                case MovementChoice.Alternate:
                    // Since the last type starts as Teleport, the first Alternate move is a dash.
                    return (_lastMovementType == MovementType.Teleport) ?
                        MovementType.Dash : MovementType.Teleport;

                case MovementChoice.PreferDash:
                    // Random.value lies in 0 to 1, so this gives about 70% dash and 30% teleport.
                    return Random.value < 0.7f ? MovementType.Dash : MovementType.Teleport;

                case MovementChoice.PreferTeleport:
                    return Random.value < 0.7f ? MovementType.Teleport : MovementType.Dash;

                case MovementChoice.Random:
                // Any unrecognised value falls back to an even split.
                default:
                    return Random.value < 0.5f ? MovementType.Teleport : MovementType.Dash;
            }
        }

        private void Teleport()
        {
            Vector3 targetPos = GetRandomPositionAroundTarget(
                _settings.TeleportMinDistance,
                _settings.TeleportMaxDistance
            );

            // Vanish effect at current position
            if (teleportEffect != null)
            {
                teleportEffect.Play();
            }

            // Instantly move to new position
            transform.position = targetPos;

            // Appear effect at new position
            if (teleportEffect != null)
            {
                teleportEffect.Play();
            }

            // Teleport never sets the moving flag, so only this cooldown blocks the next move.
            _movementCooldown = _settings.TeleportCooldown;
        }

        private void Dash()
        {
            // The landing point is 70 to 100% of the dash distance from the player; at 8 that is
            // 5.6 to 8 units.
            Vector3 targetPos = GetRandomPositionAroundTarget(
                _settings.DashDistance * 0.7f,
                _settings.DashDistance
            );

            _isMoving = true;

            // Disable collider during dash
            if (_collider != null)
            {
                _collider.enabled = false;
            }

            // Activate trail effect
            if (trailRenderer != null)
            {
                trailRenderer.emitting = true;
            }

            // DOTween dash animation
            transform.DOMove(targetPos, _settings.DashDuration)
                .SetEase(Ease.OutCubic)
                .OnComplete(() => OnDashComplete());

            // Cooldown starts when the dash starts, so dash time counts toward it; at 0.4 s of a 2
            // s cooldown, 1.6 s remain after landing.
            _movementCooldown = _settings.DashCooldown;
        }

        private void OnDashComplete()
        {
            _isMoving = false;

            // Re-enable collider
            if (_collider != null)
            {
                _collider.enabled = true;
            }

            // Stop trail effect
            if (trailRenderer != null)
            {
                trailRenderer.emitting = false;
            }
        }

        /// <summary>
        /// Calculate a random position around the target (consistent with other enemies).
        /// </summary>
        private Vector3 GetRandomPositionAroundTarget(float minDistance, float maxDistance)
        {
            if (_target == null) return transform.position;

            // The angle runs over a full circle on the XZ plane, with Y left at the target's
            // height.
            float randomAngle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
            // A min larger than the max is passed straight to Random.Range.
            float randomRadius = Random.Range(minDistance, maxDistance);

            Vector3 offset = new Vector3(
                Mathf.Cos(randomAngle) * randomRadius,
                0f,
                Mathf.Sin(randomAngle) * randomRadius
            );

            return _target.position + offset;
        }

        /// <summary>
        /// Stop all movement when boss dies.
        /// </summary>
        public void Stop()
        {
            // Killing the tween means OnComplete never runs, so the cleanup below has to repeat
            // it.
            transform.DOKill();
            _isMoving = false;

            if (_collider != null)
            {
                _collider.enabled = true;
            }

            if (trailRenderer != null)
            {
                trailRenderer.emitting = false;
            }
        }

        /// <summary>
        /// Reset movement state when boss is respawned from pool.
        /// </summary>
        public void ResetMovement()
        {
            _movementCooldown = 0f;
            _movementCounter = 0;
            // Setting Teleport makes the next Alternate pick a dash.
            _lastMovementType = MovementType.Teleport;
            // Stop runs last so any dash still running from before pooling is killed too.
            Stop();
        }
    }
}
