using System;
using UnityEngine;

namespace AI
{
    /// <summary>
    /// Pairs a shared Action asset with the data that differs per agent.
    /// </summary>
    [System.Serializable]
    public class PackedAction
    {
        public Action action;               // instance of action type
        public ActionListener listener;            // whatever Good And Evil Things we need to do for this action

        // those data fields stuck out in the Action object but they're specific to individual instances on individual agents
        public GameObject abilitySlotObject;
        public GameObject navTarget;
    }

    /// <summary>
    /// Represents a generic action to be pushed onto the global goap queue
    /// </summary>
    [CreateAssetMenu(fileName = "NPCAction", menuName = "NPC/Action")]
    public class Action : ScriptableObject
    {
        [Header("Basic Attributes")]
        [SerializeField]
        private string _actionName = "New Action";

        [SerializeField]
        public ResponseSet _costResponseSet = new ResponseSet();  // an action has a starting set of responses to incentivize/deincentivize it
        /// <summary>
        /// When true, UseAbilityAtRange approaches to the held ability's range. When false, it uses
        /// maxRange.
        /// </summary>
        [SerializeField]
        public bool useAbilityRange = true;                                 // enables this agent to use its ability as far away as its range allows
        [SerializeField]
        private float _duration;                            // the expected time spent on the action
        /// <summary>
        /// Default 0.3, used as the approach distance when useAbilityRange is false.
        /// </summary>
        [SerializeField]
        private float _maxRange = 0.3f;                       // the max distance the action can be from its context target
        [SerializeField]
        private float _cooldownMax;
        public float GiveUpTime = 6;
        public float RecoverTime = 0;

        public string actionName { get { return _actionName; } set { _actionName = value; } }
        public float duration { get { return _duration; } set { _duration = value; } }
        public float maxRange { get { return _maxRange; } set { _maxRange = value; } }
        /// <summary>
        /// Exposes the serialized _cooldownMax under a different name.
        /// </summary>
        public float cooldownAmount { get { return _cooldownMax; } set { _cooldownMax = value; } }

        public enum TargetingTypes
        {
            NONE,
            OBJECT,
            ANY_PLAYER
        }

        public TargetingTypes targetType = TargetingTypes.NONE;
        public GOAL_TYPES[] goalTypes; // consideration checks if the goal and the action share similar traits
    }
}
