using UnityEngine; 
using UnityEngine.Events; 
using UnityEngine.AI; 

namespace AI
{
    /// <summary>
    /// Child of Action.cs to allow us to switch between packed and unpacked variants.
    /// </summary>
    /// <remarks>
    /// None of these are commented because default intent shouldn't be changed, preferably
    /// there are always default functionalities that a designer can do in the editor with
    /// events anyway. Children should override these functions to add custom events
    /// that they can't define in the editor.
    /// </remarks>
    public abstract class ActionListener : MonoBehaviour
    {
        /// <summary>
        /// Every subclass must implement all eight hooks. Each receives the unpacked action, its
        /// smart object and the agent.
        /// </summary>
        public abstract
        bool CheckActionShouldConsider(UnpackedAction action, SmartObject obj, Agent agent);

        public abstract
        void OnActionPlanned(UnpackedAction action, SmartObject obj, Agent agent);

        public abstract
        void OnActionEngaged(UnpackedAction action, SmartObject obj, Agent agent);

        /// <summary>
        /// Unlike the void notification hooks, this returns a bool, so an implementation answers a
        /// check instead of only reacting to an event.
        /// </summary>
        public abstract
        bool CheckActionPrepared(UnpackedAction action, SmartObject obj, Agent agent);

        public abstract
        void OnActionStarted(UnpackedAction action, SmartObject obj, Agent agent);

        public abstract
        void OnActionFailed(UnpackedAction action, SmartObject obj, Agent agent);

        public abstract
        void OnActionInterrupted(UnpackedAction action, SmartObject obj, Agent agent);

        public abstract
        void OnActionFinished(UnpackedAction action, SmartObject obj, Agent agent);
    }
}
