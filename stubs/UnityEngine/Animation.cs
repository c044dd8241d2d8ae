// A stand-in for Unity's Animator: a controller asset's states, entered by triggers and bools, calling their StateMachineBehaviours.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    // A controller asset: the first state is the default one; a state with a length goes on to its next state (or the default) when it ends.
    internal sealed class RuntimeAnimatorController : Object
    {
        [Serializable]
        internal sealed class State
        {
            public string name = "", trigger = "", boolean = "", next = "";
            public float length;
            public List<string> behaviours = new List<string>();
        }
        public List<State> states = new List<State>();
    }

    internal interface ITicked { void Tick(int phase); }

    public class Animator : Behaviour, ITicked
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] readonly Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]> behaviours = new Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]>();
        [NonSerialized] RuntimeAnimatorController.State current;
        [NonSerialized] float timeInState;

        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        /// <summary>
        /// Every layer index gives the same state, unlike Unity, where each layer of a controller
        /// has its own state machine.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = current?.name };

        void ITicked.Tick(int phase)
        {
            if (phase != 0 || m_Controller == null || m_Controller.states.Count == 0 || !isActiveAndEnabled) return;
            List<RuntimeAnimatorController.State> states = m_Controller.states;
            if (current == null) Enter(states[0]);
            timeInState += Time.deltaTime;
            var byTrigger = states.FirstOrDefault(s => s.trigger != "" && triggers.Contains(s.trigger));
            var byBool = states.FirstOrDefault(s => s != current && s.boolean != "" && bools.TryGetValue(s.boolean, out bool b) && b);
            if (byTrigger != null) { triggers.Remove(byTrigger.trigger); Enter(byTrigger); }
            else if (byBool != null) Enter(byBool);
            else if (current.boolean != "" && !(bools.TryGetValue(current.boolean, out bool on) && on)) Enter(states[0]);
            else if (current.length > 0 && timeInState >= current.length) Enter(states.FirstOrDefault(s => s.name == current.next) ?? states[0]);
        }

        void Enter(RuntimeAnimatorController.State state)
        {
            var info = new AnimatorStateInfo { state = state.name };
            if (current != null) foreach (StateMachineBehaviour b in Behaviours(current)) Run(() => b.OnStateExit(this, info, 0));
            current = state;
            timeInState = 0;
            foreach (StateMachineBehaviour b in Behaviours(state)) Run(() => b.OnStateEnter(this, info, 0));
        }

        // What a behaviour throws is logged and the animator goes on, as in Unity.
        static void Run(Action call)
        {
            try { call(); }
            catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + " in a StateMachineBehaviour"); }
        }

        StateMachineBehaviour[] Behaviours(RuntimeAnimatorController.State state)
        {
            if (!behaviours.TryGetValue(state, out StateMachineBehaviour[] list))
                behaviours[state] = list = state.behaviours.Select(n => (StateMachineBehaviour)ScriptableObject.CreateInstance(Assets.FindType(n))).ToArray();
            return list;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Nothing plays and the result is always true, while Unity's Animation.Play gives false
        /// when there is no default clip to play.
        /// </summary>
        public bool Play() => true;
    }
}
