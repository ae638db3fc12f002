using UnityEngine;
using Game.Systems;

namespace Game.Systems.StatusEffects
{
    /// <summary>
    /// Эффект яда - получает урон через задержку.
    /// Урон фиксированный, вне зависимости от текущего HP.
    /// </summary>
    public class PoisonEffect : BaseStatusEffect
    {
        /// <summary>
        /// Задержка перед получением урона.
        /// </summary>
        private readonly float _damageDelay;

        /// <summary>
        /// Фиксированный урон.
        /// </summary>
        private readonly float _damage;

        /// <summary>
        /// Ссылка на компонент здоровья цели для нанесения урона.
        /// </summary>
        private IDamageable _damageable;

        /// <summary>
        /// Ссылка на контроллер для управления визуальным эффектом.
        /// </summary>
        private StatusEffectManager _effectManager;

        /// <summary>
        /// Флаг отложенного урона (для активации ядовитой капельки).
        /// </summary>
        private bool _damageApplied;

        /// <inheritdoc/>
        public override StatusEffectType EffectType => StatusEffectType.Poison;

        /// <inheritdoc/>
        public override float Duration { get; }

        /// <summary>
        /// Конструктор эффекта яда.
        /// </summary>
        /// <param name="damageDelay">Задержка перед уроном в секундах.</param>
        /// <param name="damage">Фиксированный урон.</param>
        public PoisonEffect(float damageDelay, float damage)
            : base(damageDelay)
        {
            // The duration equals the delay, so damage lands on the same update that expires the
            // effect.
            Duration = damageDelay;
            _damageDelay = damageDelay;
            _damage = damage;
            _damageApplied = false;
        }

        /// <inheritdoc/>
        public override void OnApply(GameObject target)
        {
            base.OnApply(target);

            // Получаем компонент здоровья
            _damageable = target.GetComponent<IDamageable>();

            // Получаем менеджер эффектов
            _effectManager = target.GetComponent<StatusEffectManager>();

            // Включаем визуальный эффект (ядовитая капелька)
            if (_effectManager != null)
            {
                _effectManager.SetPoisonVisual(true);
            }
        }

        /// <inheritdoc/>
        public override void OnUpdate(float deltaTime)
        {
            // Captured before the base call flips _isActive on the expiring update. Checking
            // _isActive afterwards would skip the damage entirely.
            bool wasActive = _isActive;

            base.OnUpdate(deltaTime);

            if (!wasActive)
                return;

            // Проверяем истечение таймера до урона
            if (!_damageApplied && _timeRemaining <= 0f && _damageable != null)
            {
                // Применяем отложенный урон
                _damageable.TakeDamage(_damage);

                // Помечаем что урон получен
                _damageApplied = true;

                // Анимация вспышки при получении урона
                if (_effectManager != null)
                {
                    _effectManager.TriggerPoisonDamageEffect();
                }
            }
        }

        /// <inheritdoc/>
        public override void OnRemove()
        {
            // Выключаем визуальный эффект
            if (_effectManager != null)
            {
                // Hides the drop whether or not the damage has landed, e.g. when the effect is
                // removed early.
                _effectManager.SetPoisonVisual(false);
            }
        }
    }
}
