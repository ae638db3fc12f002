using UnityEngine;
using Game.Systems;

namespace Game.Systems.StatusEffects
{
    /// <summary>
    /// Эффект горения - наносит урон с интервалом 1 секунда.
    /// </summary>
    public class BurnEffect : BaseStatusEffect
    {
        /// <summary>
        /// Урон за один тик (1 секунда).
        /// </summary>
        private readonly float _damagePerSecond;

        /// <summary>
        /// Таймер до следующего тика урона.
        /// </summary>
        private float _damageTimer;

        /// <summary>
        /// Ссылка на компонент здоровья цели для расчета урона.
        /// </summary>
        private IDamageable _damageable;

        /// <summary>
        /// Ссылка на контроллер для управления визуальным эффектом.
        /// </summary>
        private StatusEffectManager _effectManager;

        /// <inheritdoc/>
        public override StatusEffectType EffectType => StatusEffectType.Burn;

        /// <summary>
        /// Конструктор хендлера горения.
        /// </summary>
        /// <param name="duration">Длительность эффекта в секундах.</param>
        /// <param name="damagePerSecond">Урон за один тик (1 секунда).</param>
        public BurnEffect(float duration, float damagePerSecond)
            : base(duration)
        {
            Duration = duration;
            _damagePerSecond = damagePerSecond;
            // The first damage tick comes one second after application, not immediately.
            _damageTimer = 1f;
        }

        /// <inheritdoc/>
        public override float Duration { get; }

        /// <inheritdoc/>
        public override void OnApply(GameObject target)
        {
            base.OnApply(target);

            // Получаем компонент здоровья
            _damageable = target.GetComponent<IDamageable>();

            // Получаем менеджер эффектов
            _effectManager = target.GetComponent<StatusEffectManager>();

            // Включаем визуальный эффект
            if (_effectManager != null)
            {
                _effectManager.SetBurnVisual(true);
            }
        }

        /// <inheritdoc/>
        public override void OnUpdate(float deltaTime)
        {
            // The base runs first, so the update that ends the effect deals no tick. A 3 s burn
            // hits at 1 s and 2 s only, two ticks.
            base.OnUpdate(deltaTime);

            if (!_isActive)
                return;

            // Обновляем таймер урона
            _damageTimer -= deltaTime;

            // The timer resets to 1 rather than carrying the overshoot, so at most one tick lands
            // per update.
            if (_damageTimer <= 0f && _damageable != null)
            {
                // Применяем урон
                _damageable.TakeDamage(_damagePerSecond);

                // Сброс таймера на следующий интервал (1 секунда)
                _damageTimer = 1f;
            }
        }

        /// <inheritdoc/>
        public override void OnRemove()
        {
            // Выключаем визуальный эффект
            if (_effectManager != null)
            {
                // Must be called by the owner after expiry. Expiry alone leaves the visual on.
                _effectManager.SetBurnVisual(false);
            }
        }
    }
}
