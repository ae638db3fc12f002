/*
 * Asset that describes one projectile type: its flight sprite, trail colour, UI icon, optional
 * flight effect prefab, base damage, status effect type and launch speed. The fields are
 * serialized privately and exposed through read-only properties, so code using these accessors
 * cannot change the shared asset.
 */
using Game.Systems.StatusEffects;
using UnityEngine;

namespace Game.Weapons
{
    /// <summary>
    /// Data-driven configuration for different projectile types
    /// </summary>
    [CreateAssetMenu(fileName = "ProjectileTypeData", menuName = "Game/Projectile Type Data")]
    public class ProjectileTypeData : ScriptableObject
    {
        [Header("Visual Settings")]
        [Tooltip("Спрайт снаряда во время полета")]
        [SerializeField] private Sprite projectileSprite;
        
        [Tooltip("Цвет Trail Renderer'а")]
        [SerializeField] private Color trailColor = Color.white;
        
        [Tooltip("Иконка для UI панели выбора")]
        [SerializeField] private Sprite uiIcon;
        
        [Tooltip("Префаб визуального эффекта во время полета")]
        [SerializeField] private GameObject flightEffectPrefab;
        
        [Header("Damage Settings")]
        [Tooltip("Базовый урон при прямом попадании")]
        [SerializeField] private float baseDamage = 1f;
        
        [Tooltip("Тип статусного эффекта")]
        [SerializeField] private StatusEffectType effectType = StatusEffectType.None;
        
        [Header("Projectile Settings")]
        [Tooltip("Скорость снаряда")]
        [SerializeField] private float projectileSpeed = 20f;
        
        // Public accessors
        public Sprite ProjectileSprite => projectileSprite;
        public Sprite UIIcon => uiIcon;
        public Color TrailColor => trailColor;
        public GameObject FlightEffectPrefab => flightEffectPrefab;
        public float BaseDamage => baseDamage;
        public StatusEffectType EffectType => effectType;
        public float ProjectileSpeed => projectileSpeed;
    }
}
