using UnityEngine;
using Game.Player;
using Game.Systems;

namespace Game.Enemies
{
    /// <summary>
    /// Base of every enemy: keeps its health and its player target, and returns to the pool on
    /// death by deactivating, so the spawner can reuse it.
    /// </summary>
    public abstract class BaseEnemy : MonoBehaviour
    {
        protected HealthComponent _health;
        protected PlayerController _playerTarget;

        public abstract EnemyType EnemyType { get; }

        protected virtual void Awake()
        {
            _health = GetComponent<HealthComponent>();
            _health.OnDied += OnDied;
        }

        public virtual void Initialize(PlayerController player)
        {
            _playerTarget = player;
        }

        protected virtual void OnDied()
        {
            gameObject.SetActive(false);
        }

        public virtual void ResetForPool()
        {
            _health.ResetHealth();
        }
    }
}
