/*
 * An editor asset holding the player's tuning values. It is created from the Game/Player Settings
 * menu and read by the movement, aiming and health code through read-only properties.
 */
using UnityEngine;

namespace Game.Player
{
    [CreateAssetMenu(fileName = "PlayerSettings", menuName = "Game/Player Settings")]
    public class PlayerSettings : ScriptableObject
    {
        [Header("Movement")]
        [SerializeField] private float moveSpeed = 5f;
        [SerializeField] private float rotationSpeed = 10f;
        [SerializeField] private float acceleration = 10f;

        [Header("Health")]
        [SerializeField] private int maxHearts = 5;
        [SerializeField] private float heartRegenerationInterval = 10f;

        [Header("Combat")]
        [SerializeField] private float invulnerabilityTime = 0.5f;

        public float MoveSpeed => moveSpeed;
        public float RotationSpeed => rotationSpeed;
        public float Acceleration => acceleration;
        public int MaxHearts => maxHearts;
        public float HeartRegenerationInterval => heartRegenerationInterval;
        public float InvulnerabilityTime => invulnerabilityTime;
        /// <summary>
        /// Same value as MaxHearts, returned as a float.
        /// </summary>
        public float MaxHealth => maxHearts;
    }
}
