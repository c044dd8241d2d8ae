using UnityEngine;
using System.Collections.Generic;
using NPC;

namespace AI
{
    /// <summary>
    /// Simple goal class for Action Goal Types, 
    /// actions may reward cost discounts based on agent's goals. 
    /// For example; if an agent has Aggression and HasSensedPlayer and targets 
    /// will be considered, Attack >> Sprint. Actions typically 
    /// have multiple goals, so pick carefully in the editor.
    /// </summary>
    [System.Serializable]
    public class Goal
    {
        public GOAL_TYPES type;
        /// <summary>
        /// Resolved per candidate and read as a percent: 25 removes a quarter of the cost. The sign
        /// is ignored, so a negative result also lowers the cost.
        /// </summary>
        public ResponseSet percentActionCostDiscount;
    }

    /// <summary>
    /// Base Agent class, utilized to check which Actions an Agent can take, 
    /// and which is the highest priority given ResponseSets and Agent Goals.
    /// 
    /// The overarching premise of Agent-SmartObject is that SmartObjects, such 
    /// as enemies, buttons, pickup items, merchants, etc, will have ActionPools 
    /// that Agents, such as the player, stomp on top of a button, or an enemy 
    /// itself, will query SmartObjects, and check which Actions are available.
    /// An agent, the "planner" class, given all actions from actionPools, and
    /// Agent Actions, the "executioner" class, will utilize the LocomotionBase,
    /// to navigate to NavTargets and invoke actions when within range.
    /// </summary>
    public class Agent : MonoBehaviour
    {
        /// <summary>
        /// Null means the agent has nothing to do, and LateUpdate will plan on its next pass once
        /// recovery has ended.
        /// </summary>
        protected UnpackedAction _currentAction = null;
        protected bool currentActionInvoked = false;
        protected float actionDuration = 0;
        private   bool isRecovering = false;
        private   float recoveryTimer = 0;
        private   float giveUpTimer = 0;

        [SerializeField]
        private List<PackedAction> packedActions;
        [SerializeField]
        private List<Goal>         _goals;

        public  string			   debugText;
        private static TraceFile   traceLog = null;
        /// <summary>
        /// Shared by every Agent and only ever incremented, so IDs follow Awake order starting at
        /// 0.
        /// </summary>
        private static int		   IDcount = 0;

        [Header("Don't change from -1. It is set during runtime,\n" +
            "and used for referencing debug logs.\n" +
            "(Can't make a readonly in inspector)")]
        [SerializeField]
        private int				   agentID = -1;
        [SerializeField]
        private bool			   debugLogOn = false;

        //Assigned on Awake
        public NPC.NPCBase baseNPC;

        //C# Style, but we will want the Agent to have access to its goals quickly by
        //our actions, so might as well hold it like action costs change
        private Dictionary<GOAL_TYPES, Goal> _goalMap = new Dictionary<GOAL_TYPES, Goal>();

        protected Dictionary<string, float> _actionCooldowns = new Dictionary<string, float>();
        
        //Used by SmartObject to see what ability is slotted.
        public string GetCurrentActionName()
        {
            if (this._currentAction == null)
            {
                return string.Empty;
            }
            return _currentAction.action.actionName;
        }

        /// <summary> Assigns a "unique" ID (there's probably a better way to do this),
        /// prepares goal map from inspector input,
        /// and configures the base NPC if one exists. </summary>
        protected void Awake()
        {
            // An ID already set to 0 or above in the inspector is kept as it is. It is not checked
            // against the IDs handed out here.
            if (agentID < 0)
            {
                agentID = IDcount;
                ++IDcount;
            }
            // One trace file is shared by all agents. The first agent to wake with logging on
            // creates it.
            if (debugLogOn && traceLog == null) traceLog = TraceFile.CreateTraceFile("Agents", "AgentTrace.txt");

            // If a goal type is listed twice in the inspector, the later entry replaces the
            // earlier one.
            _goalMap = new Dictionary<GOAL_TYPES, Goal>();
            foreach (Goal goal in _goals)
            {
                _goalMap[goal.type] = goal;
            }

            // Must run before any planning, since PlanNextAction gets its actions from
            // ActionManager for this agent.
            ActionManager.instance.RegisterAgent(this, packedActions);
            // May be null; later code guards every use of it.
            baseNPC = GetComponent<NPC.NPCBase>();
        }

        /// <summary> Trace file for debugging. Must be set manually in inspector. </summary>
        public void Log(string msg)
        {
            if(!debugLogOn) { return; }
            string message = "Agent #" + agentID + ": " + msg;
            if (traceLog != null)
            {
                traceLog.Log(message);
            }
        }

        /// <summary> Required to unregister the agent from ActionManager, or else it will potentially
        /// attempt to invoke destroyed code. </summary>
        private void OnDestroy()
        {
            ActionManager.instance.UnregisterAgent(this);
        }

        /// <summary> State-dependent function for when an action has finished its duration, and to
        /// begin replanning. Nulls the currentAction, and invokes its OnActionFinish function,
        /// and begins cooldown timer. Sets currentActionInvoked to false afterwards. </summary>
        private void _CompleteAction()
        {
            // Actions that were never invoked end here without a cooldown, finish event or
            // recovery.
            if (_currentAction != null && currentActionInvoked)
            {
                // Keyed by action name, so every target copy of the same action shares one
                // cooldown.
                _actionCooldowns[_currentAction.action.actionName] = _currentAction.action.cooldownAmount;
                _currentAction.isRunning = false;

                Log("Completing Action: " + _currentAction.action.actionName);

                // Fires while _currentAction is still set, so handlers can read it. RecoverTime is
                // read afterwards, so a handler's changes to it take effect.
                _currentAction.ActionTriggerFinished(_currentAction, this);

                if(_currentAction.action.RecoverTime > 0)
                {
                    this.isRecovering = true;
                    recoveryTimer      = _currentAction.action.RecoverTime;
                }

                // Clearing both fields lets the next LateUpdate plan again once any recovery has
                // ended.
                _currentAction        = null;
                currentActionInvoked  = false;

            }
        }

        /// <summary> State-dependent function for when an action starts its duration, and commits
        /// to invoking an action. Stop, default when using abilitySlot Action Types,
        /// and then invoke the action via the event system for comprehensive logic. </summary>
        private void _InvokeAction()
        {
            // On failure the agent gets a Failed event and then, from _Replan, an Interrupted
            // event. _Replan does not return early here because currentActionInvoked is still
            // false.
            if (_currentAction.ActionCheckPrepared(_currentAction, this))
            {
                _currentAction.ActionTriggerStarted(_currentAction, this);
                actionDuration        = _currentAction.duration;

                LocomotionBase locomotion = baseNPC?.GetLocomotion();
                // Stops only when walking toward the action target itself. Movement to a separate
                // position is left alone.
                if (locomotion != null && locomotion.IsNavTargetSameAsActionTarget())
                {
                    locomotion.StopInPlace();
                }
                currentActionInvoked  = true;
            }
            else
            {
                _currentAction.ActionTriggerFailed(_currentAction, this);
                _Replan();
            }
        }

        /// <summary> All unpacked actions are taken into consideration, and organized, setting the
        /// currentAction pointer to the first action in the pool if it's valid. 
        /// Be cognizant of cost algorithms when assigning costs to actions in the editor. </summary>
        protected void PlanNextAction()
        {
            // Cleared first so that every early return below leaves the agent with no action.
            _currentAction = null;

            if (!this.enabled) { return; }
                 
            List<UnpackedAction> agentActions = ActionManager.instance.GetAgentActions(this);
            if (agentActions == null || agentActions.Count == 0)
            {
                Log("Agent Cannot Plan: No actions.");
                return;
            }
            
            List<UnpackedAction> usableActions = new List<UnpackedAction>();
            foreach (UnpackedAction action in agentActions)
            {
                if (action.ActionCheckShouldConsider(action, this))
                {
                    // ANY_PLAYER gives a fresh copy per known player. Other targeting types return
                    // this same instance, so its realCost is overwritten in place.
                    List<UnpackedAction> actionTargets = action.EnumerateTargets(this);
                    foreach (UnpackedAction target in actionTargets)
                    {
                        AbilitySlot abilitySlotPtr = null;
                        if (target.abilitySlotObject != null)
                        {
                            abilitySlotPtr = target.abilitySlotObject.GetComponent<AbilitySlot>();
                        }

                        ResponseContext context = new ResponseContext(this.gameObject, target.navTarget, abilitySlotPtr, target);
                        // Recomputed from scratch on every plan, so goal discounts never build up
                        // across plans.
                        target.realCost = target.action._costResponseSet.ResolveAsFloat(context);

                        if (abilitySlotPtr != null && abilitySlotPtr._heldAbility != null)
                        {
                            target.realCost += abilitySlotPtr._heldAbility._responseSet.ResolveAsFloat(context);
                        }

                        //Goal resolution now
                        foreach (GOAL_TYPES goalType in target.action.goalTypes)
                        {
                            if (_goalMap.ContainsKey(goalType))
                            {
                                Goal goal = _goalMap[goalType];
                                if (goal != null)
                                {
                                    float percent = goal.percentActionCostDiscount.ResolveAsFloat(context)
                                        * 0.01f;
                                    // A cost of 40 with a 25 percent goal becomes 40 - 10 = 30.
                                    // Several matching goals apply one after another: 40, then 30,
                                    // then 22.5.
                                    target.realCost -= Mathf.Abs(target.realCost * percent);
                                }
                            }
                        }

                        usableActions.Add(target);
                    }
                }
            }

            // With no candidates the agent stays idle and tries again next frame. The debug text
            // and aggro are left unchanged.
            if (usableActions.Count == 0) { return; }
            
            // Ascending order, so the lowest cost wins. List.Sort is not stable, so the order
            // among equal costs is not fixed.
            usableActions.Sort((action1, action2) => action1.realCost.CompareTo(action2.realCost));
            _currentAction = usableActions[0];
            // Reset on every plan. It counts down only until the action is invoked.
            this.giveUpTimer = _currentAction.action.GiveUpTime;

            GenerateDebugText(usableActions);

            // Aggro follows whether the chosen target is tagged Player. Any other target, or none,
            // clears it.
            if(_currentAction.navTarget != null && _currentAction.navTarget.CompareTag("Player"))
            {
                baseNPC?.SetAggro(true);
            }
            else
            {
                baseNPC?.SetAggro(false);
            }
        }

        /// <summary> Where the agent "ticks" through time. Internal statements <br></br>
        /// Update it's list of actions, decrementing down the list timer values for <br></br>
        /// cooldowns. <br></br>
        /// Proccess locomotion. <br></br>
        /// Completes actions. <br></br> 
        /// Replans. <br></br> 
        /// Begins actions, given prechecks.</summary>
        private void LateUpdate()
        {
            // Names are collected first so the dictionary is not written to while it is being
            // enumerated.
            List<string> coolingActions = new();
            foreach(var kv in _actionCooldowns)
            {
                // Entries count down until they drop below zero, then stay at that small negative
                // value.
                if(kv.Value >= 0.0f)
                {
                    coolingActions.Add(kv.Key);
                }
            }
            foreach (var actionName in coolingActions)
            {
                _actionCooldowns[actionName] -= Time.deltaTime;
            }

            // During recovery only cooldowns tick. Planning, movement and action timers all wait.
            if(isRecovering)
            {
                recoveryTimer -= Time.deltaTime;
                if(recoveryTimer < 0.0f)
                {
                    recoveryTimer = 0.0f;
                    this.isRecovering = false;
                }
                else
                {
                    return;
                }
            }

            if (_currentAction?.isRunning == true)
            {
                if (currentActionInvoked)
                {
                    //Added to stop trying to attack invalid targets midway
                    if(this._currentAction.navTarget != null &&
                        this._currentAction.action.targetType == Action.TargetingTypes.ANY_PLAYER &&
                        this._currentAction.navTarget.CompareTag("Player"))
                    {
                        // A dead or non-playing target cuts the action short with an Interrupted
                        // event, with no cooldown, finish event or recovery.
                        PlayerStats p = _currentAction.navTarget.GetComponent<PlayerStats>();
                        if (p != null && p.IsAliveAndPlaying() == false)
                        {
                            currentActionInvoked = false;
                            _currentAction.ActionTriggerInterrupted(_currentAction, this);
                            _currentAction.isRunning = false;
                            _currentAction = null;
                            actionDuration = 0;
                            baseNPC?.GetLocomotion()?.StopInPlace();
                            return;
                        }
                    }

                    actionDuration -= Time.deltaTime;
                    if (actionDuration <= 0.0)
                    {
                        _CompleteAction();
                    }
                    return;
                }
                else
                {
                    // Targetless actions are invoked at once. A failed invoke may already have
                    // replanned, so _currentAction can change here.
                    if(_currentAction.navTarget == null)
                    {
                        Log("Agent.cs - LateUpdate - Invoking action with no target.");
                        _InvokeAction();
                    }
                    // Checked again because _InvokeAction can clear or replace the action.
                    if (_currentAction != null && _currentAction.navTarget != null)
                    {
                        if (baseNPC != null)
                        {
                            LocomotionBase locomotion = baseNPC.GetLocomotion();
                            if (locomotion != null)
                            {
                                if (locomotion.IsNavTargetSameAsActionTarget())
                                {
                                    // Distance remaining on the path is compared with the action's
                                    // range.
                                    if (locomotion.GetRemainingDistance() <= this._currentAction.range)
                                    {
                                        locomotion.StopInPlace();
                                        _InvokeAction();
                                    }
                                }
                                else
                                {
                                    // When moving to a position other than the target, the action
                                    // fires on arrival within the positional margin.
                                    if (locomotion.GetRemainingDistance() <= locomotion.rangedAttackPositionalMargin)
                                    {
                                        _InvokeAction();
                                    }
                                }
                            }
                            else
                            {
                                Log("Agent.cs - LateUpdate - NPCBase failed to fetch Locomotion module. Check reference in inspector.");
                            }
                        }
                        else
                        {
                            Log("Agent.cs - LateUpdate - Agent is running with no NPCBase, why? Check reference in inspector.");
                        }
                    }

                    if(_currentAction != null)
                    {
                        if (!currentActionInvoked)
                        {
                            // Only an action that has not been invoked can time out. At zero it is
                            // interrupted and dropped, and planning resumes next frame.
                            this.giveUpTimer -= Time.deltaTime;
                            if (this.giveUpTimer <= 0.0f)
                            {
                                this.giveUpTimer = 0.0f;
                                _currentAction.ActionTriggerInterrupted(_currentAction, this);
                                _currentAction.isRunning = false;
                                _currentAction = null;
                                baseNPC?.GetLocomotion()?.StopInPlace();
                            }
                        }
                    }

                    return;
                }
            }
            // Planning and engaging happen in the same frame.
            if (_currentAction == null)
            {
                PlanNextAction();
            }

            if(_currentAction != null)
            {
                if(_currentAction.isRunning == false)
                {
                    Log("Attempting to begin action: " + _currentAction.action.actionName);
                    if (baseNPC != null && baseNPC.GetLocomotion() != null)
                    {
                        // A null navTarget is still passed along as a GoToObject target.
                        baseNPC.GetLocomotion().SetTarget(new GoToObject(_currentAction.navTarget));
                    }
                    _currentAction.ActionTriggerEngaged(_currentAction, this);
                    _currentAction.isRunning = true;
                }
            }
        }

        /// <summary> Invokes Action Interrupt event, and Engages Locomotion of StopInPlace if currently invoking,
        /// and if we are close enough to the action target. </summary>
        protected void _Replan()
        {
            // Does nothing while an invoked action with a target is running, so outside replan
            // requests cannot cut it short.
            if (currentActionInvoked && _currentAction != null && _currentAction.navTarget != null)
            {
                return;
            }

            if(_currentAction != null)
            {
                _currentAction.ActionTriggerInterrupted(_currentAction, this);
            }

            currentActionInvoked  = false;
            _currentAction        = null;
            actionDuration        = 0;

            baseNPC?.GetLocomotion()?.StopInPlace();


            PlanNextAction();
        }

        /// <summary> Useful if cost algorithms are complex, this function generates a string stating the optimal
        /// results (lowest costs) for each action, and assigns it to the debugText string (i.e.
        /// "ATTACK: 15.0F, FROST: 30.0F"). </summary>
        protected void GenerateDebugText(List<UnpackedAction> usableActions)
        {
            // For example, ATTACK at cost 15 gives the line "ATTACK:  15.000". Entries are in
            // ascending cost order.
            string newText = "";
            foreach (var v in usableActions)
            {
                newText += v.action.actionName;
                newText += ":  " + v.realCost.ToString("F3") + "\n";
            }
            this.debugText = newText;
        }
    }
}
