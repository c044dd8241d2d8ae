/*
 * Ties an action to an AbilitySlot. Consideration finds the slot, falling back to the first
 * AbilitySlot under the NPC, and caches it in abilitySlotObject so the later hooks can reach it.
 * The action counts as prepared only while the slot is ready. On start, the NPC shows the held
 * ability's sprite for the action's duration. On finish, it clears the telegraph, fires the
 * ability and stops moving.
 */
using NPC;
using UnityEngine;

namespace AI
{
    public class UseAbility : ActionListener
    {
        public override bool CheckActionShouldConsider(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {
            // The slot comes from abilitySlotObject first; only when that is empty or has no
            // AbilitySlot does the search below run.
            AbilitySlot slot = null;
            if (unpacked.abilitySlotObject != null)
            {
                slot = unpacked.abilitySlotObject.GetComponent<AbilitySlot>();
            }
            if (slot == null)
            {
                if (agent != null)
                {
                    slot = agent.baseNPC.GetComponentInChildren<AbilitySlot>();
                    if (slot == null)
                    {
                        // With no AbilitySlot anywhere under the NPC, the action is not considered
                        // at all.
                        return false;
                    }
                    // Caches the found slot's object on the instance, which CheckActionPrepared,
                    // OnActionStarted and OnActionFinished rely on.
                    unpacked.abilitySlotObject = slot.gameObject;
                }
                else
                {
                    // Without an agent there is no NPC to search, so the action is rejected.
                    return false;
                }
            }

            return true;
        }

        public override void OnActionPlanned(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {

        }

        public override void OnActionEngaged(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {

        }

        public override bool CheckActionPrepared(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {
            AbilitySlot slot = null;
            if (unpacked.abilitySlotObject != null)
            {
                slot = unpacked.abilitySlotObject.GetComponent<AbilitySlot>();
            }
            // A missing slot counts as not prepared, the same as a slot that is not ready.
            if (slot != null && slot.IsReady())
            {
                return true;
            }

            return false;
        }

        public override void OnActionStarted(UnpackedAction unpacked, SmartObject obj, Agent agent)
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
                    ExpressionBase exp = agent.baseNPC?.GetExpression();
                    if (exp != null)
                    {
                        // The sprite stays up for unpacked.duration, so it matches the time the
                        // action runs.
                        exp.SetAbilitySprite(curAbility._Sprite, unpacked.duration);
                    }
                }
            }
        }

        public override void OnActionFailed(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {

        }

        public override void OnActionInterrupted(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {

        }

        /// <summary>
        /// The ability fires here at the end of the action; the start hook only telegraphs it.
        /// </summary>
        public override void OnActionFinished(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {
            ExpressionBase exp = agent.baseNPC.GetExpression();
            if (exp != null)
            {
                // Clears the sprite set at start before the ability is used.
                exp.TelegraphNone();
            }
            AbilitySlot slot = null;
            if (unpacked.abilitySlotObject != null)
            {
                slot = unpacked.abilitySlotObject.GetComponent<AbilitySlot>();
            }
            if (slot)
            {
                slot.UseAbility();
            }
            if (agent)
            {
                if (agent.baseNPC != null && agent.baseNPC.GetLocomotion() != null)
                {
                    // Stops the NPC in place once the ability has been used.
                    agent.baseNPC.GetLocomotion().StopInPlace();
                }
            }
        }
    }
}
