/*
 * Plays a short hit reaction: a position punch, a scale punch and, if a hit material is assigned,
 * a flash. The flash swaps every child renderer's materials to the hit material and restores the
 * saved arrays after flashDuration. All tweens are joined into one DOTween sequence held in
 * _currentSequence. A new hit kills the previous sequence with completion, which runs its
 * callbacks, so scale and materials are restored before the new effect starts. The original
 * material arrays are captured in Awake, keyed by renderer.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

namespace Game.Systems
{
    /// <summary>
    /// Контроллер эффектов получения урона для врагов
    /// Обеспечивает визуальную обратную связь без ViewModel
    /// </summary>
    public class HitEffectController : MonoBehaviour
    {
        [Header("Shake Settings")]
        [SerializeField] private float shakeDuration = 0.15f;
        [SerializeField] private float shakeStrength = 0.1f;
        /// <summary>
        /// The vibrato is shared by the shake and the scale punch.
        /// </summary>
        [SerializeField] private int shakeVibrato = 10;
        
        [Header("Scale Settings")]
        [SerializeField] private float scaleDuration = 0.2f;
        /// <summary>
        /// Added to the scale at the punch peak; for example, a unit-scale object reaches about
        /// 1.15.
        /// </summary>
        [SerializeField] private Vector3 punchScale = new Vector3(0.15f, 0.15f, 0.15f);
        
        [Header("Flash Settings")]
        [SerializeField] private float flashDuration = 0.1f;
        /// <summary>
        /// When left unassigned, the flash is skipped while the shake and scale punches still play.
        /// </summary>
        [SerializeField] private Material hitMaterial;

        private Renderer[] _renderers;
        private Sequence _currentSequence;
        /// <summary>
        /// The restore step assigns these stored arrays back to their renderers.
        /// </summary>
        private Dictionary<Renderer, Material[]> _originalMaterials = new Dictionary<Renderer, Material[]>();

        private void Awake()
        {
            // Collected once, so renderers added to the hierarchy later are neither flashed nor
            // restored.
            _renderers = GetComponentsInChildren<Renderer>();

            // Сохраняем оригинальные материалы
            foreach (var renderer in _renderers)
            {
                if (renderer != null)
                {
                    // Saved before any flash, so the stored arrays are the real materials and not
                    // the hit material.
                    _originalMaterials[renderer] = renderer.materials;
                }
            }
        }

        /// <summary>
        /// Воспроизводит все визуальные эффекты получения урона
        /// </summary>
        public void PlayHitEffect()
        {
            // Остановка предыдущей анимации
            _currentSequence?.Kill(true);

            // Создаем новую последовательность
            _currentSequence = DOTween.Sequence();

            // Тряска позиции
            PlayShakeEffect();

            // Изменение масштаба (пульсация)
            PlayScaleEffect();

            // Вспышка цвета (если есть материал)
            PlayFlashEffect();
        }

        private void PlayShakeEffect()
        {
            // An elasticity of 0 means no bounce past the start. SetUpdate(false) keeps the tween
            // on scaled time, so it halts while Time.timeScale is 0.
            _currentSequence.Join(transform.DOPunchPosition(
                punch: Vector3.one * shakeStrength,
                duration: shakeDuration,
                vibrato: shakeVibrato,
                elasticity: 0f
            ).SetUpdate(false));
        }

        private void PlayScaleEffect()
        {
            // OnComplete writes back the scale read here, undoing any drift left by the punch.
            Vector3 startScale = transform.localScale;
            
            _currentSequence.Join(transform.DOPunchScale(
                punch: punchScale,
                duration: scaleDuration,
                vibrato: shakeVibrato,
                elasticity: 0f
            ).SetUpdate(false).OnComplete(() => transform.localScale = startScale));
        }

        private void PlayFlashEffect()
        {
            if (_renderers == null || _renderers.Length == 0 || hitMaterial == null)
                return;

            // Меняем материалы на hit материал
            foreach (var renderer in _renderers)
            {
                if (renderer == null) continue;

                // Сохраняем оригинальный материал если еще не сохранен
                if (!_originalMaterials.ContainsKey(renderer))
                {
                    _originalMaterials[renderer] = renderer.materials;
                }

                // Устанавливаем hit материал для всех материалов рендерера
                // A new array of the saved length, as reading renderer.materials makes copies.
                var materials = new Material[_originalMaterials[renderer].Length];
                // Every material slot gets the hit material; for example, a renderer with three
                // slots shows it three times.
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = hitMaterial;
                }
                renderer.materials = materials;

                // Через flashDuration секунд возвращаем оригинальные материалы
                _currentSequence.Join(DOVirtual.DelayedCall(flashDuration, () =>
                {
                    // The callback runs flashDuration later, when the renderer may already be
                    // destroyed, so it checks again.
                    if (renderer != null && _originalMaterials.TryGetValue(renderer, out var originalMats))
                    {
                        renderer.materials = originalMats;
                    }
                }));
            }
        }

        /// <summary>
        /// Kills without completing, so scale and materials are not restored while the object is
        /// being destroyed.
        /// </summary>
        private void OnDestroy()
        {
            // Останавливаем текущую анимацию
            _currentSequence?.Kill();

            // Убиваем все активные твины материалов рендереров
            if (_renderers != null)
            {
                foreach (var renderer in _renderers)
                {
                    if (renderer != null && renderer.materials != null)
                    {
                        foreach (var material in renderer.materials)
                        {
                            if (material != null)
                            {
                                // Stops any tweens that target the material itself.
                                material.DOKill();
                            }
                        }
                    }
                }
            }
        }
    }
}
