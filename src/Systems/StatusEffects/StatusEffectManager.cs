/*
 * Holds at most one status effect per type on its object, ticks each effect every frame and
 * removes those that report expired. New effects first pass through element interaction rules,
 * which may cancel them, block them or turn them into direct damage. Effects use the public visual
 * methods to tint child sprites, toggle the ice object or spawn a poison burst. Disabling the
 * object removes all effects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Systems.StatusEffects
{
    public class StatusEffectManager : MonoBehaviour
    {

        [Header("Effect Settings")]
        [SerializeField] private float burnDuration = 3f;
        [SerializeField] private float burnDamagePerSecond = 2f;
        [SerializeField] private float poisonDelay = 4f;
        [SerializeField] private float poisonDamage = 3f;
        [SerializeField] private float freezeDuration = 4f;
        
        [Header("Visual Settings")]
        [SerializeField] private GameObject iceObject;
        [SerializeField] private GameObject poisonEffectPrefab;
        
        /// <summary>
        /// Keyed by type, so applying a type again replaces the running instance instead of
        /// stacking.
        /// </summary>
        private Dictionary<StatusEffectType, IStatusEffect> _activeEffects = new();
        private List<SpriteRenderer> _spriteRenderers;
        /// <summary>
        /// Holds the colors captured at cache time. Tints multiply these, so repeated tints do not
        /// compound.
        /// </summary>
        private Dictionary<SpriteRenderer, Color> _originalColors;
        private Color _currentTintColor = Color.white;

        private void Awake()
        {
            CacheSpriteRenderers();
            if (iceObject != null)
            {
                iceObject.SetActive(false);
            }
        }

        private void Update()
        {
            UpdateEffects();
        }

        private void CacheSpriteRenderers()
        {
            _spriteRenderers = GetComponentsInChildren<SpriteRenderer>().ToList();
            _originalColors = new Dictionary<SpriteRenderer, Color>();
            foreach (var spriteRenderer in _spriteRenderers)
            {
                _originalColors[spriteRenderer] = spriteRenderer.color;
            }
        }

        private void UpdateEffects()
        {
            // Expired types are collected and removed after the loop, because removing entries
            // while enumerating the dictionary would throw.
            List<StatusEffectType> expiredEffects = new List<StatusEffectType>();
            
            foreach (var kvp in _activeEffects)
            {
                kvp.Value.OnUpdate(Time.deltaTime);
                
                if (kvp.Value.IsExpired)
                {
                    expiredEffects.Add(kvp.Key);
                }
            }

            foreach (var effectType in expiredEffects)
            {
                RemoveEffect(effectType);
            }
        }

        public void ApplyEffect(StatusEffectType effectType, float baseDamage = 0)
        {
            
            if (CheckInteractions(effectType, baseDamage)) return;

            IStatusEffect effect = CreateEffect(effectType, baseDamage);
            if (effect == null) return;

            // The old instance gets OnRemove before the new one gets OnApply, so applying a type
            // again restarts it from full duration.
            if (_activeEffects.ContainsKey(effectType))
            {
                _activeEffects[effectType].OnRemove();
                _activeEffects[effectType] = effect;
            }
            else
            {
                _activeEffects.Add(effectType, effect);
            }

            effect.OnApply(gameObject);
        }

        private IStatusEffect CreateEffect(StatusEffectType effectType, float baseDamage)
        {
            // None and unlisted types give null, so ApplyEffect does nothing more for them after
            // the interaction check.
            return effectType switch
            {
                StatusEffectType.Burn => new BurnEffect(burnDuration, burnDamagePerSecond),
                StatusEffectType.Wet => new WetEffect(),
                StatusEffectType.Poison => new PoisonEffect(poisonDelay, poisonDamage),
                StatusEffectType.Freeze => new FreezeEffect(freezeDuration),
                _ => null
            };
        }

        /// <summary>
        /// Returns true when the new effect is used up and must not be applied. Rules, checked in
        /// order: Wet puts out Burn. Burn is blocked by Wet or Freeze. Freeze puts out Burn without
        /// freezing. A None hit on a Wet target deals baseDamage. Wet on a frozen target deals
        /// baseDamage. Damage goes to an IDamageable on this object and is skipped when there is
        /// none.
        /// </summary>
        private bool CheckInteractions(StatusEffectType newEffect, float baseDamage)
        {
            IDamageable enemy = GetComponent<IDamageable>();

            if (newEffect == StatusEffectType.Wet && HasEffect(StatusEffectType.Burn))
            {
                RemoveEffect(StatusEffectType.Burn);
                return true;
            }

            if (newEffect == StatusEffectType.Burn)
            {
                if (HasEffect(StatusEffectType.Wet) || HasEffect(StatusEffectType.Freeze))
                {
                    return true;
                }
            }

            if (newEffect == StatusEffectType.Freeze && HasEffect(StatusEffectType.Burn))
            {
                RemoveEffect(StatusEffectType.Burn);
                return true;
            }

            if (newEffect == StatusEffectType.None && HasEffect(StatusEffectType.Wet))
            {
                enemy?.TakeDamage(baseDamage);
                return true;
            }

            if (newEffect == StatusEffectType.Wet && HasEffect(StatusEffectType.Freeze))
            {
                enemy?.TakeDamage(baseDamage);
                return true;
            }

            return false;
        }

        public bool HasEffect(StatusEffectType effectType)
        {
            return _activeEffects.ContainsKey(effectType);
        }

        private void RemoveEffect(StatusEffectType effectType)
        {
            if (_activeEffects.TryGetValue(effectType, out var effect))
            {
                effect.OnRemove();
                _activeEffects.Remove(effectType);
            }
        }

        /// <summary>
        /// Burn and poison share one tint slot, so the last call wins, and turning either one off
        /// returns to white.
        /// </summary>
        public void SetBurnVisual(bool active)
        {
            if (active)
            {
                // Multiplying by (1, 0.5, 0) keeps red, halves green and removes blue.
                _currentTintColor = new Color(1f, 0.5f, 0f);
                ApplyColorTint();
            }
            else
            {
                _currentTintColor = Color.white;
                ApplyColorTint();
            }
        }

        public void SetPoisonVisual(bool active)
        {
            if (active)
            {
                _currentTintColor = Color.green;
                ApplyColorTint();
            }
            else
            {
                _currentTintColor = Color.white;
                ApplyColorTint();
            }
        }

        public void SetFreezeVisual(bool active)
        {
            if (iceObject != null)
            {
                iceObject.SetActive(active);
            }
        }

        public void TriggerPoisonDamageEffect()
        {
            if (poisonEffectPrefab != null)
            {
                var effect = Instantiate(poisonEffectPrefab, transform.position, Quaternion.identity);
                // The spawned burst is destroyed after 2 s.
                Destroy(effect, 2f);
            }
        }

        private void ApplyColorTint()
        {
            // Caches again when no renderers were found earlier, which picks up children added
            // since.
            if (_spriteRenderers == null || _spriteRenderers.Count == 0)
            {
                CacheSpriteRenderers();
            }
            
            foreach (var spriteRenderer in _spriteRenderers)
            {
                // Destroyed renderers compare equal to null and are skipped. Renderers added after
                // caching have no stored color and are skipped too.
                if (spriteRenderer != null && _originalColors.ContainsKey(spriteRenderer))
                {
                    Color originalColor = _originalColors[spriteRenderer];
                    
                    spriteRenderer.color = originalColor * _currentTintColor;
                }
            }
        }

        private void OnDisable()
        {
            // OnRemove runs on each effect before the clear, so each effect can undo its own
            // changes.
            foreach (var effect in _activeEffects.Values)
            {
                effect.OnRemove();
            }
            _activeEffects.Clear();
        }
    }
    
    /// <summary>
    /// A 5 s wet state with no visual of its own. It matters only through the rules in
    /// CheckInteractions, and its OnRemove does nothing.
    /// </summary>
    public class WetEffect : BaseStatusEffect
    {
        private StatusEffectManager _effectManager;
        private const float WET_DURATION = 5f;

        public override StatusEffectType EffectType => StatusEffectType.Wet;
        public override float Duration => WET_DURATION;

        public WetEffect() : base(WET_DURATION) { }

        public override void OnApply(GameObject target)
        {
            base.OnApply(target);
            _effectManager = target.GetComponent<StatusEffectManager>();
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
        }

        public override void OnRemove()
        {
        }
    }
}
