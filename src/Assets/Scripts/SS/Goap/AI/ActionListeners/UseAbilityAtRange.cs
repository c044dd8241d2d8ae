/*
 * UseAbility with movement added on engage: the NPC walks toward navTarget to 80% of either the
 * held ability's range or the action's maxRange. Slot lookup, readiness, sprite and firing come
 * unchanged from UseAbility.
 */
using NPC;
using UnityEngine;

namespace AI
{
    public class UseAbilityAtRange : UseAbility
    {
        public override void OnActionEngaged(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {
            // The base engage hook is empty now, but calling it first keeps any base behaviour
            // ahead of the movement.
            base.OnActionEngaged(unpacked, obj, agent);
            LocomotionBase locomotion = agent.baseNPC.GetLocomotion();
            if (locomotion != null)
            {
                // Stays 0 when no slot or held ability is found, which sends the NPC right up to
                // the target.
                float range = 0;
                // useAbilityRange picks the held ability's _range; otherwise the action's maxRange
                // is used, 0.3 by default.
                if (unpacked.action.useAbilityRange)
                {
                    AbilitySlot slot = null;
                    if (unpacked.abilitySlotObject != null)
                    {
                        slot = unpacked.abilitySlotObject.GetComponent<AbilitySlot>();
                    }
                    if (slot != null)
                    {
                        Ability curAbility = slot._heldAbility;
                        if (curAbility != null)
                        {
                            range += curAbility._range;
                        }
                    }
                }
                else
                {
                    range += unpacked.action.maxRange;
                }
                // Example: an ability with _range 5 gives a target distance of 4.
                range *= 0.8f; // slightly shorten it so when they're actually doing the ability they end up in the middle of their ability's range
                locomotion.SetTarget(new GoToRangeFromObject(unpacked.navTarget, range));
            }
        }
    }
}
