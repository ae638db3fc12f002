using UnityEngine;

namespace Game.Systems.StatusEffects
{
    /// <summary>
    /// Базовый класс для всех эффектов статусов.
    /// Реализует базовую логику обновления времени и управления жизнью эффекта.
    /// </summary>
    public abstract class BaseStatusEffect : IStatusEffect
    {
        /// <summary>
        /// Цель эффекта (объект в который он применен).
        /// </summary>
        protected GameObject _target;

        /// <summary>
        /// Оставшееся время действия эффекта (в секундах).
        /// </summary>
        protected float _timeRemaining;

        /// <summary>
        /// Флаг активности эффекта (false = эффект завершен).
        /// </summary>
        protected bool _isActive;

        /// <inheritdoc/>
        public abstract StatusEffectType EffectType { get; }

        /// <inheritdoc/>
        public abstract float Duration { get; }

        /// <inheritdoc/>
        public float TimeRemaining => _timeRemaining;

        /// <inheritdoc/>
        public bool IsExpired => _timeRemaining <= 0f;

        /// <summary>
        /// Конструктор базового эффекта.
        /// </summary>
        /// <param name="duration">Длительность эффекта в секундах.</param>
        protected BaseStatusEffect(float duration)
        {
            // The countdown starts from the constructor argument. Subclasses set Duration
            // themselves.
            _timeRemaining = duration;
            _isActive = true;
        }

        /// <inheritdoc/>
        public virtual void OnApply(GameObject target)
        {
            _target = target;
            // Reactivates the effect but does not reset the timer, so applying an expired instance
            // again ends it on the next update.
            _isActive = true;
        }

        /// <inheritdoc/>
        public virtual void OnUpdate(float deltaTime)
        {
            // After expiry, further updates are ignored. IsExpired reads the timer directly, not
            // this flag.
            if (!_isActive)
                return;

            _timeRemaining -= deltaTime;

            // E.g. a 3 s effect updated every 0.5 s deactivates on the sixth update.
            if (_timeRemaining <= 0f)
            {
                _isActive = false;
            }
        }

        /// <inheritdoc/>
        public abstract void OnRemove();
    }
}
