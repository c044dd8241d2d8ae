/*
 * Passes activation to the base Ability unchanged and does nothing on deactivation.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Ability", menuName = "Ability/TestAbility")]
public class TestAbility : Ability
{
    public override bool Activate(Transform transf, UnityEngine.Events.UnityEvent deactivateEvent)
    {
        return base.Activate(transf,deactivateEvent);
    }

    public override void Deactivate()
    {
    }
}
