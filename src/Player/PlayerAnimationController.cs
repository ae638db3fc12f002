/*
 * Drives an Animator from the player's velocity and death event, snapping motion to four facings.
 * Horizontal motion always writes DirectionX 1 and mirrors the sprite when moving right. Vertical
 * motion writes DirectionY ±1, taken from the velocity's Z. While idle, the last snapped facing is
 * written again each frame so the animator stays on it.
 */
using UnityEngine;
using Zenject;

namespace Game.Player
{
    public class PlayerAnimationController : MonoBehaviour
    {
        [Inject] private readonly PlayerMovement movement;
        [Inject] private readonly PlayerHealth health;

        [SerializeField] private Animator animator;
        [SerializeField] private SpriteRenderer spriteRenderer;

        private static readonly int SpeedHash = Animator.StringToHash("Speed");
        private static readonly int DirectionXHash = Animator.StringToHash("DirectionX");
        private static readonly int DirectionYHash = Animator.StringToHash("DirectionY");
        private static readonly int IsAttackingHash = Animator.StringToHash("IsAttacking");
        private static readonly int IsDeadHash = Animator.StringToHash("IsDead");

        /// <summary>
        /// Starts facing down, so idling before any movement writes DirectionY -1.
        /// </summary>
        private Vector2 lastMovementDirection = Vector2.down;

        private void OnEnable()
        {
            if (health != null)
            {
                // Paired with the removal in OnDisable, so the handler is not left on the event
                // while this component is disabled.
                health.OnDied += OnPlayerDied;
            }
        }

        private void OnDisable()
        {
            if (health != null)
            {
                health.OnDied -= OnPlayerDied;
            }
        }

        private void Update()
        {
            if (animator == null) return;

            var velocity = movement.Velocity;
            // Speed is the full velocity magnitude, and anything at or below 0.01 counts as idle.
            float speed = velocity.magnitude;

            animator.SetFloat(SpeedHash, speed);

            if (speed > 0.01f)
            {
                Vector2 direction = new Vector2(velocity.x, velocity.z).normalized;
                UpdateMovementDirection(direction);
                // Remembers the snapped values just written, so idle frames keep the moving pose.
                lastMovementDirection = new Vector2(animator.GetFloat(DirectionXHash), animator.GetFloat(DirectionYHash));
            }
            else
            {
                animator.SetFloat(DirectionXHash, lastMovementDirection.x);
                animator.SetFloat(DirectionYHash, lastMovementDirection.y);
            }
        }

        private void UpdateMovementDirection(Vector2 direction)
        {
            var absX = Mathf.Abs(direction.x);
            var absY = Mathf.Abs(direction.y);

            // Ties go to the vertical branch, so an exact diagonal (0.707, 0.707) counts as up.
            if (absX > absY)
            {
                animator.SetFloat(DirectionXHash, 1f);
                animator.SetFloat(DirectionYHash, 0f);
                
                // In this branch |x| exceeds about 0.707, so the 0.5 test only splits right (scale
                // -1) from left (scale 1). Example: velocity (3, 0, 1) normalizes to (0.95, 0.32),
                // which writes X 1 and Y 0 and flips the sprite.
                spriteRenderer.transform.localScale = new Vector3(direction.x > 0.5 ? -1 : 1, 1, 1);
            }
            else
            {
                animator.SetFloat(DirectionXHash, 0f);
                animator.SetFloat(DirectionYHash, direction.y > 0 ? 1f : -1f);
            
            }
        }

        public void TriggerAttack()
        {
            if (animator != null)
            {
                animator.SetTrigger(IsAttackingHash);
            }
        }

        private void OnPlayerDied()
        {
            if (animator != null)
            {
                animator.SetBool(IsDeadHash, true);
            }
        }
    }
}
