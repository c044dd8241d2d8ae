/*
 * Connects the AI Agent planner to the NPC intent interface. Enabling the component triggers a
 * replan. Disabling it clears the current action, its invoked flag and its duration. OnDeath
 * disables the component, so Unity then runs OnDisable. NPCBase also calls Replan on its own timer
 * while the current action is not named "Wander".
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using AI;

namespace NPC
{
    public class IntentBase : Agent, IIntent
    {
        // Keep Parent NPC
        private NPCBase parentNPC;

        public void OnDeath() 
        {
            this.enabled = false;
            
            _currentAction = null;
            
        }
        public void OnDisable()
        {
            _currentAction = null;
            currentActionInvoked = false;
            actionDuration = 0;
        }

        /// <summary>
        /// Returns the stored cooldown value for the named action, floored at zero. An unknown name
        /// gives 0.
        /// </summary>
        public float GetActionCooldownLeftPercent(string actionName) {
            if(_actionCooldowns.ContainsKey(actionName))
            {
                return Mathf.Max(_actionCooldowns[actionName],0);
            }
            else
            {
                return 0.0f;
            }
        }

        public void SetParentNPC(NPCBase parent){
            parentNPC = parent;
        }
        public NPCBase GetParentNPC(){
            return parentNPC;
        }

        public void OnEnable()
        {
            Replan();
        }

        public void Replan()
        {
             _Replan();
        }

        public string GetDebugText() 
        {
            return debugText;
        }

        public void AddGoals()
        {
        }

        public void RemoveGoals()
        {
        }

        public void AddActionPool()
        {
        }

        public void RemoveActionPool()
        {
        }
    }
}
