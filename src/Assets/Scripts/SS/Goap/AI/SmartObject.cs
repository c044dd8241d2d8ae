using NPC;
using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    /// <summary> Action Pools on an object, think of a smart object like a 
    /// controller on your ps5, for each button that gets pressed: <br></br>
    /// The button surfaces a generic action pool, like select <br></br>
    /// when the agent vocaly interjects, a dialogue action pool can surface,
    /// containing; responsive actions, timeout actions, navigate away actions 
    /// (perhaps your character looks away not to hear a sound effect that 
    /// would reveal the option you're about to, or are in the middle of picking).
    /// </summary>
    public class SmartObject : MonoBehaviour
    {
        /// <summary>
        /// Initialized so that a smart object with no pools registers an empty list rather than
        /// null.
        /// </summary>
        [SerializeField]
        private List<ActionPool> actionPools = new List<ActionPool>();
        
        /// <summary>
        /// Not serialized and null until SetAgentOwner runs, so GetAgentOwner can return null.
        /// </summary>
        private Agent agentOwner;
        public void SetAgentOwner(Agent agentOwner) { this.agentOwner = agentOwner; }

        /// <summary> Used by SmartObjectSupportResponse to determine if their agentOwner is currently
        /// executing a SUPPORT type action. </summary>
        public Agent GetAgentOwner() { return agentOwner; }

        /// <summary> Registers its smart object and Action Pools to the ActionManager, prepping the ActionPools
        /// for being subscribed to.</summary>
        private void Awake()
        {
            // This relies on ActionManager.instance already being set. Unity does not fix Awake
            // order between objects unless script execution order is configured.
            ActionManager.instance.RegisterSmartObject(this, actionPools);
        }

        /// <summary> Required to unregister the smart object from ActionManager, or else it will potentially
        /// attempt to invoke destroyed code. </summary>
        private void OnDestroy()
        {
            // This pairs with the registration in Awake, using the same smart object as the key.
            ActionManager.instance.UnregisterSmartObject(this);
        }
    }
}
