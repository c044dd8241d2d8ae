/*
 * Keeps one shared registry that unpacks packed actions into numbered UnpackedAction objects,
 * groups their IDs into numbered pools, and records which pool IDs each agent may plan with. Smart
 * objects register their pools when created. AP_ALWAYS pools are handed to every agent already
 * registered and remembered, so agents registered later receive them too. Other pool types reach
 * an agent only through SubscribeSmartObjectPool, and are withdrawn by unsubscribing or by
 * unregistering the smart object. GetAgentActions turns an agent's pool IDs back into action
 * objects. Actions and pools are only ever added, never deleted, so every issued ID stays
 * resolvable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using System.Linq;

namespace AI
{
    //ActionPool is the asset by which we can pass into a smart object for
    //1 registered type in register smart object.
    public sealed class ActionManager
    {
        /// <summary>
        /// Last pool ID handed out. It is incremented before use, so the first pool gets ID 1 and 0
        /// is never a pool ID.
        /// </summary>
        private int poolCount = 0;
        /// <summary>
        /// Next action ID to assign. It is kept equal to actions.Count, so each ID is also that
        /// action's index in actions.
        /// </summary>
        private int actionCount = 0;
        private List<UnpackedAction> actions = new List<UnpackedAction>();
        /// <summary>
        /// The presence of a key is what marks an agent as registered. The value lists the pool IDs
        /// the agent can draw actions from.
        /// </summary>
        private Dictionary<Agent, List<int>> agentActions = new Dictionary<Agent, List<int>>();
        /// <summary>
        /// Maps a pool ID to the action IDs it contains, which are indices into actions.
        /// </summary>
        private Dictionary<int, List<int>> actionPools = new Dictionary<int, List<int>>();
        /// <summary>
        /// For each registered smart object, the pool ID of each pool type it surfaced, with at
        /// most one pool per type.
        /// </summary>
        private Dictionary<SmartObject, Dictionary<ActionPoolTypes, int>> smartObjects = 
            new Dictionary<SmartObject, Dictionary<ActionPoolTypes, int>>();
        /// <summary>
        /// AP_ALWAYS pool IDs, copied into each agent that registers after the owning smart object.
        /// </summary>
        private List<int> poolsAlwaysAvailable = new List<int>();
        
        private static readonly ActionManager _instance = new ActionManager();
        public static ActionManager instance
        {
            get
            {
                return _instance;
            }
        }

        public ActionManager() { }

        /// <summary> Registers an agent, and gives them any innate ActionPools they can use. </summary>
        public void RegisterAgent(Agent agent, List<PackedAction> innateActions)
        {
            // A repeat call is ignored, so no second innate pool is created for the same agent.
            if(agentActions.ContainsKey(agent))
            {
                Debug.Log("ActionManager.cs - RegisterAgent - Please do not re-Register the same agent");
                return;
            }

            agentActions[agent] = new List<int>();
            // Innate actions form a pool whose ID goes only into this agent's list. This overload
            // sets no owner, so those actions keep a null owner.
            if (innateActions != null && innateActions.Count > 0)
            {
                int poolID = _RegisterActionPool(innateActions);
                agentActions[agent].Add(poolID);
            }

            // Agents created after a smart object still get that object's always-available pools
            // here.
            foreach(int poolToAdd in poolsAlwaysAvailable)
            {
                agentActions[agent].Add(poolToAdd);
            }
        }

        public void UnregisterAgent(Agent agent)
        {
            if (agentActions.ContainsKey(agent))
            {
                agentActions.Remove(agent);
            }
        }

        /// <summary> Registers a smart object, and unpacks all ActionPools into their actions. </summary>
        public void RegisterSmartObject(SmartObject obj, List<ActionPool> pools)
        {
            if (smartObjects.ContainsKey(obj))
            {
                Debug.Log("ActionManager.cs - RegisterSmartObject - Please do not re-Register the same object until this is supported.");
                return;
            }

            // The entry is created even if every pool turns out to be empty, so the object still
            // counts as registered.
            smartObjects[obj] = new Dictionary<ActionPoolTypes, int>();

            foreach (ActionPool ap in pools)
            {
                // Null or empty action lists are skipped before a pool ID is allocated.
                if(ap.actions == null || ap.actions.Count <= 0)
                {
                    Debug.Log("ActionManager.cs - RegisterSmartObject - Attempted to register empty pool of type: " + ap.poolType.ToString());
                    continue;
                }
                // Only the first pool of each type is recorded for the object. A later pool of the
                // same type is still unpacked and stored under a new ID, but it is not entered
                // into smartObjects.
                int poolID = _RegisterActionPool(ap, obj);
                if(smartObjects[obj].ContainsKey(ap.poolType))
                {
                    Debug.Log("ActionManager.cs - RegisterSmartObject - Attempted to create multiple pools of 1 type: " + ap.poolType.ToString());
                }
                else
                {
                    smartObjects[obj][ap.poolType] = poolID;

                    //If this ActionPool is Innate to a SmartObject, which really only makes sense for
                    //AP_ALWAYS, we will register it for Agents here.
                    if(ap.poolType == ActionPoolTypes.AP_ALWAYS)
                    {
                        // Existing agents get the pool now; poolsAlwaysAvailable covers agents
                        // that register afterwards.
                        foreach(var entry in agentActions)
                        {
                            entry.Value.Add(poolID);
                        }
                        poolsAlwaysAvailable.Add(poolID);
                    }
                }
            }
        }

        public void UnregisterSmartObject(SmartObject obj)
        {
            if(smartObjects.ContainsKey(obj))
            {
                // Every pool of the object is removed from every agent, whether the agent
                // subscribed to it or received it as AP_ALWAYS.
                foreach(var entry in smartObjects[obj])
                {
                    ActionPoolTypes type = entry.Key;
                    int poolID = entry.Value;
                    // Remove the pool from all agents
                    foreach(var agentEntry in agentActions)
                    {
                        // Only the list inside each entry is edited, not the dictionary being
                        // enumerated, so changing it inside this foreach is allowed.
                        _RemovePoolFromAgent(agentEntry.Key, poolID);
                    }

                    // Clean up global registry if needed
                    if (type == ActionPoolTypes.AP_ALWAYS)
                        poolsAlwaysAvailable.Remove(poolID);
                }

                // The pools' actions stay in actions and actionPools. Only the agent links and
                // this object's entry are dropped, and no agent is asked to replan here.
                smartObjects.Remove(obj);
            }
            else
            {
                Debug.Log("ActionManager.cs - Attempted to unregister a non-registered Smart Object.");
            }
        }

        /// <summary>We forward ActionPoolTypes to a dictionary containing the already instantiated
        /// actions. Sort of makes sense for one ActionPool to have a different type
        /// of ActionPool forwarded to it. Ex; an ActionPool might be while_near_agent if
        /// an agent is close enough, while_agent_far otherwise.</summary>
        public bool SubscribeSmartObjectPool(Agent agent, SmartObject obj, ActionPoolTypes type) 
        {
            // Each failed check logs a message and returns false without changing any state.
            if(agent == null || obj == null)
            {
                Debug.Log("ActionManager.cs - SubscribeSmartObjectPool - Null arguments, abort.");
                return false;
            }

            if (!agentActions.ContainsKey(agent))
            {
                Debug.Log("ActionManager.cs - SubscribeSmartObjectPool - Unregistered agent.");
                return false;
            }

            if (!smartObjects.ContainsKey(obj))
            {
                Debug.Log("ActionManager.cs - SubscribeSmartObjectPool - Unregistered smart object.");
                return false;
            }

            // Returns true only when the object has a pool of this type and the agent does not
            // already hold it, so a repeated subscription returns false. No replan is triggered;
            // the new actions appear the next time GetAgentActions is called for the agent.
            if(smartObjects[obj].ContainsKey(type) && !agentActions[agent].Contains(smartObjects[obj][type]))
            {
                agentActions[agent].Add(smartObjects[obj][type]);
                return true;
            }
            return false;
        }

        public bool UnsubscribeSmartObjectPool(Agent agent, SmartObject obj, ActionPoolTypes type)
        {
            if (agent == null || obj == null)
            {
                Debug.Log("ActionManager.cs - UnsubscribeSmartObjectPool - Null arguments, abort.");
                return false;
            }

            if (!agentActions.ContainsKey(agent))
            {
                Debug.Log("ActionManager.cs - UnsubscribeSmartObjectPool - Unregistered agent.");
                return false;
            }

            if (!smartObjects.ContainsKey(obj))
            {
                Debug.Log("ActionManager.cs - UnsubscribeSmartObjectPool - Unregistered smart object.");
                return false;
            }

            if (!smartObjects[obj].ContainsKey(type))
            {
                return false;
            }

            // Unlike subscribing, a successful removal calls Replan on the agent's intent. That
            // requires agent.baseNPC and its intent to be non-null.
            int poolKey = smartObjects[obj][type];
            if (smartObjects[obj].ContainsKey(type) && agentActions[agent].Contains(poolKey))
            {
                agentActions[agent].Remove(poolKey);
                agent.baseNPC.GetIntent().Replan();
                return true;
            }
            return false;
        }

        /// <summary> Gets an Agent's list of UnpackedActions, which Agent.cs proccesses
        /// to determine what action they should take.</summary>
        public List<UnpackedAction> GetAgentActions(Agent agent)
        {
            // Builds a new list on each call, walking the agent's pools in the order they were
            // added. The UnpackedAction objects in it are the shared registry instances, not
            // copies.
            if (agentActions.ContainsKey(agent))
            {
                List<UnpackedAction> retlist = new List<UnpackedAction>();
                foreach (int k in agentActions[agent])
                {
                    if (actionPools.ContainsKey(k))
                    {
                        foreach (var actionID in actionPools[k])
                        {
                            // Since IDs equal list indices, any ID below actions.Count resolves. A
                            // bad ID is logged and skipped rather than thrown.
                            if (actionID < actions.Count)
                            {
                                retlist.Add(actions[actionID]);
                            }
                            else
                            {
                                Debug.LogError("ActionManager.cs - GetAgentActions - Invalid action ID: " + actionID);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("ActionManager.cs - GetAgentActions - Invalid pool ID: " + k);
                    }
                }
                return retlist;
            }
            else
            {
                Debug.LogError("ActionManager.cs - GetAgentActions - Agent not registered");
                // Null, rather than an empty list, signals an unregistered agent.
                // Agent.PlanNextAction checks for both cases.
                return null;
            }
        }

        //FUNCTIONS BELOW, NOT REALLY PUBLIC

        private void _RemovePoolFromAgent(Agent agent, int poolToRemove)
        {
            if (agentActions.ContainsKey(agent) && agentActions[agent].Contains(poolToRemove))
            {
                agentActions[agent].Remove(poolToRemove);
            }
        }

        /// <summary> Also assigns the smart object to all of the new pools's actions' ObjOwner. </summary>
        private int _RegisterActionPool(ActionPool pool, SmartObject objOwner)
        {
            // Each unpacked action records this smart object as its owner, which UnpackedAction
            // passes to every listener callback.
            List<int> newActions = _RegisterActions(pool.actions);
            foreach (int actionID in newActions)
            {
                actions[actionID].owner = objOwner;
            }

            // Example: if agent A registers an innate pool first, that pool gets ID 1, and a smart
            // object's AP_ALWAYS pool registered next gets ID 2.
            poolCount++;
            // Stores a copy of the ID list; the innate overload stores the list itself.
            actionPools[poolCount] = new List<int>(newActions);

            return poolCount;
        }

        /// <summary> Primarily used for innate actions (Which are hackily Action Pools).</summary>
        private int _RegisterActionPool(List<PackedAction> _actions)
        {
            List<int> newActions = _RegisterActions(_actions);

            poolCount++;
            actionPools[poolCount] = newActions;

            return poolCount;
        }

        private List<int> _RegisterActions(List<PackedAction> packedActions)
        {
            List<int> newActions = new List<int>();
            foreach (PackedAction packedAction in packedActions)
            {
                UnpackedAction unpackedAction = new UnpackedAction(packedAction);
                int actionID = this.actionCount;

                // A mismatch here is logged, and registration continues with the counter's value.
                if (actionID != actions.Count)
                {
                    Debug.Log("ActionManager.cs - _RegisterActions - Somehow lost count of actions.");
                }

                // Example: with three actions already registered, the next one gets ID 3 and lands
                // at actions[3], which is the lookup GetAgentActions relies on.
                unpackedAction.ID = actionID;
                actions.Add(unpackedAction);
                newActions.Add(actionID);
                this.actionCount++;
            }
            return newActions;
        }
    }
}
