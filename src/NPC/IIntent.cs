using AI;
using UnityEngine;

namespace NPC
{
    /// <summary> Add Goals for Intent module given functionality to the agent
    /// (ex; weapon inventory, armor inventory, boss battle, status inventory, etc.)
    /// Notably, which Goal is just an automatically assigned value getting "hidden"
    /// from the Editor view when AddGoals() is called. This is subject to change
    /// if I am not wellversed in inspector window scripting. </summary> 
    public interface IIntent
    {
        void SetParentNPC(NPCBase parent);
        NPCBase GetParentNPC();
        /// <summary>
        /// Replan takes no arguments, so an implementation works from its own state or its parent
        /// NPC.
        /// </summary>
        void Replan();
        /// <summary>
        /// Goals and action pools each come as add/remove pairs, and a remove should undo its
        /// matching add.
        /// </summary>
        void AddGoals();
        void RemoveGoals();
        void AddActionPool();
        void RemoveActionPool();
    }
}
