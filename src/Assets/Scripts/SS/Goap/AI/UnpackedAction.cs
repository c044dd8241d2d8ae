using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace AI
{
    /// <summary> Unpacking PackedActions into UnpackedActions instantiates the function pointers
    /// for this action, for all future uses this action will check the ActionManager
    /// singleton <br></br> As such, please note:
    /// Editing the events in a listener AFTER gameplay has started will not be reflected in
    /// the reference pointers! At the very least, this can be resolved by simply
    /// checking if any variable is null and if so, re-assign it. I don't think that
    /// level of redundancy is warranted though. For situations where you need to change
    /// behaviors on the fly, consider writing it into a single function that changes its behavior 
    /// based on an external variable, and just switch the value of that external variable.</summary> 
    public class UnpackedAction
    {
        /// <summary>
        /// owner is not set by either constructor. Until it is assigned elsewhere, null is passed
        /// to every handler.
        /// </summary>
        public UnpackedAction(PackedAction packed)
        {
            action = packed.action;
            navTarget = packed.navTarget;
            abilitySlotObject = packed.abilitySlotObject;

            //Combat Action Edits
            AbilitySlot abilitySlot = null;
            if (abilitySlotObject != null)
            {
                abilitySlot = abilitySlotObject.GetComponent<AbilitySlot>();
            }

            // Range comes from the held ability only when the slot has an AbilitySlot and
            // useAbilityRange is set. Duration always comes from the action.
            if(abilitySlot != null && action.useAbilityRange)
            {
                this.range = abilitySlot._heldAbility._range;
                this.duration = action.duration;
            }
            else
            {
                this.range = action.maxRange;
                this.duration = action.duration;
            }
            //End

            if (packed.listener == null)
            {
                CheckActionShouldConsider = __UnusedActionCheck;
                OnActionPlanned = __UnusedActionTrigger;
                OnActionEngaged = __UnusedActionTrigger;
                CheckActionPrepared = __UnusedActionCheck;
                OnActionStarted = __UnusedActionTrigger;
                OnActionFailed = __UnusedActionTrigger;
                OnActionInterrupted = __UnusedActionTrigger;
                OnActionFinished = __UnusedActionTrigger;
                return;
            }

            // Handlers are bound once here. Later edits to the listener's events do not reach this
            // instance.
            CheckActionShouldConsider = packed.listener.CheckActionShouldConsider;
            OnActionPlanned = packed.listener.OnActionPlanned;
            OnActionEngaged = packed.listener.OnActionEngaged;
            CheckActionPrepared = packed.listener.CheckActionPrepared;
            OnActionStarted = packed.listener.OnActionStarted;
            OnActionFailed = packed.listener.OnActionFailed;
            OnActionInterrupted = packed.listener.OnActionInterrupted;
            OnActionFinished = packed.listener.OnActionFinished;
        }

        /// <summary> Copy constructor. </summary>
        private UnpackedAction(UnpackedAction other)
        {
            realCost = other.realCost;

            // Copies get ID -1 and do not carry owner or isRunning. realCost is copied but
            // overwritten during planning.
            ID = -1;
            action = other.action;
            navTarget = other.navTarget;
            abilitySlotObject = other.abilitySlotObject;
            range = other.range;
            duration = other.duration;
            actionCooldownTimer = other.actionCooldownTimer;
            CheckActionShouldConsider = other.CheckActionShouldConsider;
            OnActionPlanned = other.OnActionPlanned;
            OnActionEngaged = other.OnActionEngaged;
            CheckActionPrepared = other.CheckActionPrepared;
            OnActionStarted = other.OnActionStarted;
            OnActionFailed = other.OnActionFailed;
            OnActionInterrupted = other.OnActionInterrupted;
            OnActionFinished = other.OnActionFinished;
        }

        /// <summary> 
        /// Generates a copy of this UnpackedAction for each valid targetType.
        /// Primarily utilized within Agent.cs
        /// </summary> 
        public List<UnpackedAction> EnumerateTargets(Agent agent)
        {
            List<UnpackedAction> retlist = new List<UnpackedAction>();
            
            // Targeting types not handled below return an empty list, so such actions are never
            // planned.
            if(action.targetType == Action.TargetingTypes.NONE)
            {
                retlist.Add(this);
                return retlist;
            }
            else if (action.targetType == Action.TargetingTypes.OBJECT)
            {
                // An OBJECT action without a target yields no candidate at all.
                if(navTarget != null)
                {
                    retlist.Add(this);
                }
                return retlist;
            }
            else if(action.targetType == Action.TargetingTypes.ANY_PLAYER)
            {
                // With no agent, NPC or sense module, ANY_PLAYER has no candidates.
                if(agent == null || agent.baseNPC == null || agent.baseNPC.GetSense() == null)
                {
                    return retlist;
                }
                List<GameObject> players = agent.baseNPC.GetSense().GetKnownPlayers();
                foreach (GameObject go in players)
                {
                    UnpackedAction cpy = new UnpackedAction(this);
                    PlayerStats playerStats = go.GetComponent<PlayerStats>();
                    // Objects without PlayerStats are still targeted. Only players that are known
                    // but not alive and playing are skipped.
                    if (playerStats == null || playerStats.IsAliveAndPlaying())
                    {
                        cpy.navTarget = go;
                        retlist.Add(cpy);
                    }
                }
                return retlist;
            }
            else
            {
                return retlist;
            }
        }

        /// <summary>Do not use this function, it is a placeholder if one of the action
        /// member variables isn't configured, preventing null event calls.</summary>
        private void __UnusedActionTrigger(UnpackedAction action, SmartObject obj, Agent agent) { }
        /// <summary>Do not use this function, it is a placeholder if one of the action
        /// member variables isn't configured, preventing null event calls.</summary>
        private bool __UnusedActionCheck(UnpackedAction action, SmartObject obj, Agent agent) { return true; }

        /// <summary>
        /// Starts at the maximum so an unplanned action sorts last.
        /// </summary>
        public float realCost = float.MaxValue;
        public float range = float.MaxValue;
        public float duration = float.MaxValue;

        public Action action;

        public int ID = -1;

        public GameObject abilitySlotObject;
        public GameObject navTarget;
        public SmartObject owner;

        /// <summary>
        /// Set by Agent when the action is engaged. Cleared on finish, interruption or give-up.
        /// </summary>
        public bool isRunning = false;
        public float actionCooldownTimer = 0.0f;

        //Readonly Delegate, this kind of shouldn't exist outside of action-specific overrides
        //but it's not any more asinine than C# events.
        private delegate bool ActionCheck(UnpackedAction action, SmartObject obj, Agent agent);
        private delegate void ActionTrigger(UnpackedAction action, SmartObject obj, Agent agent);

        /// <summary>
        /// Private, so they can only be reached through the helper methods below.
        /// </summary>
        private ActionCheck CheckActionShouldConsider;
        private ActionTrigger OnActionPlanned;
        private ActionTrigger OnActionEngaged;
        private ActionCheck CheckActionPrepared;
        private ActionTrigger OnActionStarted;
        private ActionTrigger OnActionFailed;
        private ActionTrigger OnActionInterrupted;
        private ActionTrigger OnActionFinished;


        /// <summary> Helpers for invoking event functions when checking. </summary>
        public bool ActionCheckShouldConsider(UnpackedAction action, Agent agent)
        {
            // A null check counts as a pass, the same as the placeholder.
            if (CheckActionShouldConsider == null) { return true; }
            // Handlers receive this action's owner, not the agent, as the SmartObject argument.
            return (CheckActionShouldConsider(action, owner, agent));
        }

        /// <summary> Helpers for invoking event functions when triggering. </summary>
        public void ActionTriggerPlanned(UnpackedAction action, Agent agent)
        {
            if (OnActionPlanned == null) { return; }
            OnActionPlanned(action, owner, agent);
        }

        /// <summary> Helpers for invoking event functions when triggering. </summary>
        public void ActionTriggerEngaged(UnpackedAction action, Agent agent)
        {
            if (OnActionEngaged == null) { return; }
            OnActionEngaged(action, owner, agent);
        }

        /// <summary> Helpers for invoking event functions when checking. </summary>
        public bool ActionCheckPrepared(UnpackedAction action, Agent agent)
        {
            if (CheckActionPrepared == null) { return true; }
            return (CheckActionPrepared(action, owner, agent));
        }

        /// <summary> Helpers for invoking event functions when triggering. </summary>
        public void ActionTriggerStarted(UnpackedAction action, Agent agent)
        {
            if (OnActionStarted == null) { return; }
            OnActionStarted(action, owner, agent);
        }

        /// <summary> Helpers for invoking event functions when triggering. </summary>
        public void ActionTriggerFailed(UnpackedAction action, Agent agent)
        {
            if (OnActionFailed == null) { return; }
            OnActionFailed(action, owner, agent);
        }

        /// <summary> Helpers for invoking event functions when triggering. </summary>
        public void ActionTriggerInterrupted(UnpackedAction action, Agent agent)
        {
            if (OnActionInterrupted == null) { return; }
            OnActionInterrupted(action, owner, agent);
        }

        /// <summary> Helpers for invoking event functions when triggering. </summary>
        public void ActionTriggerFinished(UnpackedAction action, Agent agent)
        {
            if (OnActionFinished == null) { return; }
            OnActionFinished(action, owner, agent);
        }
    }
}
