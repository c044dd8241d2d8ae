using UnityEngine;

/// <summary>
/// RemoveEffect takes no source, so removal cannot depend on which object applied the effect.
/// </summary>
public interface IStatusEffectable
{
    void ApplyEffect(StatusEffect statusEffect, GameObject source);  // Apply an effect
    void RemoveEffect(StatusEffect statusEffect);    // Remove an effect
    void HandleEffects();            // Process any effect-related logic (called in Update)
}
