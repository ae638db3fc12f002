/*
 * Names the status effect kinds and the lifecycle every effect follows: attached through OnApply,
 * advanced each tick through OnUpdate, then ended through OnRemove.
 */
using UnityEngine;

namespace Game.Systems.StatusEffects
{
    public enum StatusEffectType
    {
        Burn,
        Wet,
        Poison,
        Freeze,
        None
    }

    public interface IStatusEffect
    {
        StatusEffectType EffectType { get; }
        float Duration { get; }
        float TimeRemaining { get; }
        bool IsExpired { get; }

        void OnApply(GameObject target);
        void OnUpdate(float deltaTime);
        void OnRemove();
    }
}
