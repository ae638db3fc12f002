/*
 * Looks up the player's sibling components once in Awake and exposes them as read-only properties,
 * so other code can reach all of them through one object. Each lookup searches only this
 * GameObject, so a missing component leaves its property null.
 */
using UnityEngine;

namespace Game.Player
{
    public class PlayerController : MonoBehaviour
    {
        private PlayerMovement movement;
        private PlayerHealth health;
        private PlayerShooting shooting;
        private MouseAiming aiming;
        private PlayerAnimationController animationController;

        public PlayerMovement Movement => movement;
        public PlayerHealth Health => health;
        public PlayerShooting Shooting => shooting;
        public MouseAiming Aiming => aiming;
        public PlayerAnimationController AnimationController => animationController;
        public Vector3 Position => transform.position;

        private void Awake()
        {
            movement = GetComponent<PlayerMovement>();
            health = GetComponent<PlayerHealth>();
            shooting = GetComponent<PlayerShooting>();
            aiming = GetComponent<MouseAiming>();
            animationController = GetComponent<PlayerAnimationController>();
        }
    }
}
