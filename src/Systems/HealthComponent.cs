/*
 * Base health for damageable objects. Health starts at max in Awake, damage and healing are
 * clamped to the range 0 to max, and each change made through SetMaxHealth, TakeDamage, Heal or
 * ResetHealth raises OnHealthChanged with the current and max values. Reaching 0 calls Die, which
 * raises OnDied. After that, damage and healing are ignored until ResetHealth or re-enabling
 * refills health.
 */
using System;
using UnityEngine;

namespace Game.Systems
{
    public abstract class HealthComponent : MonoBehaviour, IDamageable
    {
        [SerializeField] private float maxHealth = 100f;
        private float currentHealth;

        public float CurrentHealth => currentHealth;
        public float MaxHealth => maxHealth;
        public bool IsDead => currentHealth <= 0;
        /// <summary>
        /// A max of 0 or less yields 0 rather than dividing by zero.
        /// </summary>
        public float HealthPercentage => maxHealth > 0 ? currentHealth / maxHealth : 0f;

        public event Action<float, float> OnHealthChanged;
        public event Action OnDied;

        protected virtual void Awake()
        {
            currentHealth = maxHealth;
        }

        public void SetMaxHealth(float value)
        {
            maxHealth = value;
            // Lowering the max trims current health, and raising it leaves current health
            // unchanged; for example, 80/100 set to a max of 150 stays at 80.
            currentHealth = Mathf.Min(currentHealth, maxHealth);
            OnHealthChanged?.Invoke(currentHealth, maxHealth);
        }

        public virtual void TakeDamage(float damage)
        {
            if (IsDead)
                return;

            // Overkill clamps at 0; for example, 30 health taking 50 damage ends at 0 and triggers
            // Die. The IsDead guard above keeps Die from running twice.
            currentHealth = Mathf.Max(0, currentHealth - damage);
            OnHealthChanged?.Invoke(currentHealth, maxHealth);

            if (IsDead)
            {
                Die();
            }
        }

        public virtual void Heal(float amount)
        {
            if (IsDead)
                return;

            currentHealth = Mathf.Min(maxHealth, currentHealth + amount);
            OnHealthChanged?.Invoke(currentHealth, maxHealth);
        }

        public void ResetHealth()
        {
            currentHealth = maxHealth;
            OnHealthChanged?.Invoke(currentHealth, maxHealth);
        }

        protected virtual void Die()
        {
            OnDied?.Invoke();
        }

        /// <summary>
        /// Вызывается при активации компонента (после reset)
        /// Гарантирует, что здоровье корректно инициализируется
        /// </summary>
        protected virtual void OnEnable()
        {
            // Refills a dead object when it is enabled again, but unlike ResetHealth it raises no
            // OnHealthChanged. Awake runs before the first OnEnable, so on first activation health
            // is already at max.
            if (currentHealth <= 0)
            {
                currentHealth = maxHealth;
            }
        }
    }
}
