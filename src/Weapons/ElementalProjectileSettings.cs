/*
 * Asset of tuning values for elemental status effects. It holds burn length and damage per second,
 * a one-off poison hit after a delay, freeze and wet durations, a multiplier for amplified
 * combinations, and tint colours for burn and poison.
 */
using UnityEngine;

namespace Game.Weapons
{
    [CreateAssetMenu(fileName = "ElementalProjectileSettings", menuName = "Game/Elemental Projectile Settings")]
    public class ElementalProjectileSettings : ScriptableObject
    {
        [Header("Effect Durations")]
        [Tooltip("Длительность эффекта горения в секундах")]
        public float burnDuration = 3f;
        
        [Tooltip("Урон в секунду от горения")]
        public float burnDamagePerSecond = 2f;
        
        [Tooltip("Задержка перед уроном от яда в секундах")]
        public float poisonDelay = 4f;
        
        [Tooltip("Урон от яда (однократный)")]
        public float poisonDamage = 3f;
        
        [Tooltip("Длительность заморозки в секундах")]
        public float freezeDuration = 4f;
        
        [Tooltip("Длительность эффекта мокрого в секундах")]
        public float wetDuration = 5f;
        
        [Header("Damage Modifiers")]
        [Tooltip("Множитель урона для усиленных атак (молния по мокрым, вода по замороженным)")]
        public float amplifiedDamageMultiplier = 2f;
        
        [Header("Visual Effects")]
        [Tooltip("Цвет для эффекта горения")]
        public Color burnColor = new Color(1f, 0.5f, 0f);
        
        [Tooltip("Цвет для эффекта яда")]
        public Color poisonColor = Color.green;
    }
}
