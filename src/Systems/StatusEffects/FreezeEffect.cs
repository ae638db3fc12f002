using UnityEngine;
using Game.Systems;
using Game.Enemies;

namespace Game.Systems.StatusEffects
{
    /// <summary>
    /// Эффект заморозки - полностью останавливает движение врага.
    /// </summary>
    public class FreezeEffect : BaseStatusEffect
    {
        /// <summary>
        /// Компонент движения врага для остановки.
        /// </summary>
        private RangedEnemyMovement _enemyMovement;

        /// <summary>
        /// Мобильный босс (если применимо).
        /// </summary>
        private MobileBossMovement _bossMovement;

        /// <summary>
        /// Менеджер эффектов для визуальных эффектов.
        /// </summary>
        private StatusEffectManager _effectManager;

        /// <summary>
        /// Флаг остановки движения (для восстановления при снятии эффекта).
        /// </summary>
        private bool _movementWasStopped;

        /// <inheritdoc/>
        public override StatusEffectType EffectType => StatusEffectType.Freeze;

        /// <inheritdoc/>
        public override float Duration { get; }

        /// <summary>
        /// Конструктор эффекта заморозки.
        /// </summary>
        /// <param name="duration">Длительность эффекта в секундах.</param>
        public FreezeEffect(float duration)
            : base(duration)
        {
            Duration = duration;
            _movementWasStopped = false;
        }

        /// <inheritdoc/>
        public override void OnApply(GameObject target)
        {
            base.OnApply(target);

            // Получаем компоненты движения
            _effectManager = target.GetComponent<StatusEffectManager>();
            // Both movement types are looked up. If a target has both, only RangedEnemyMovement is
            // stopped.
            _enemyMovement = target.GetComponent<RangedEnemyMovement>();
            _bossMovement = target.GetComponent<MobileBossMovement>();

            // Включаем визуальный эффект заморозки
            if (_effectManager != null)
            {
                // The freeze visual shows even on targets with no movement component.
                _effectManager.SetFreezeVisual(true);
            }

            // Останавливаем движение врага или босса
            if (_enemyMovement != null)
            {
                _enemyMovement.Stop();
                // Records that this effect stopped movement, so OnRemove resumes only what it
                // stopped.
                _movementWasStopped = true;
            }
            else if (_bossMovement != null)
            {
                _bossMovement.Stop();
                _movementWasStopped = true;
            }
        }

        /// <inheritdoc/>
        public override void OnUpdate(float deltaTime)
        {
            // Only counts down. Movement stays stopped until OnRemove runs, since expiry alone
            // does not resume it.
            base.OnUpdate(deltaTime);

            // Полная заморозка - ничего не обновляется
        }

        /// <inheritdoc/>
        public override void OnRemove()
        {
            // Выключаем визуальный эффект
            if (_effectManager != null)
            {
                _effectManager.SetFreezeVisual(false);
            }

            // Восстанавливаем движение только если оно было остановлено
            if (_movementWasStopped)
            {
                // Regular enemies continue through Resume. The boss restarts through
                // ResetMovement.
                if (_enemyMovement != null)
                {
                    _enemyMovement.Resume();
                }
                else if (_bossMovement != null)
                {
                    // Возобновляем движение к цели
                    _bossMovement.ResetMovement();
                }
            }
        }
    }
}
