using UnityEngine;

namespace NPC
{
    public interface ILocomotion
    {
        /// <summary>
        /// If an implementation consults the parent NPC, the parent must be set before SetTarget or
        /// StopInPlace is called.
        /// </summary>
        void SetParentNPC(NPCBase parent);
        NPCBase GetParentNPC();
        
        
        /// <summary> NavTargets are dynamic NPC._targets. Provides a generic
        /// handle to interface with Unity's built-in Navigation system, or a
        /// custom navigation system (my A* approach). Simply put; A NavTarget
        /// is anything the NPC can navigate to, utilizing an Overloaded Transform
        /// for NPC._target, which is effectively an Overloaded GameObject and Vector3.
        /// </summary>
        /// <remarks>
        /// This is set by Agent.cs, given all available NavTargets from SmartObject
        /// proccesses with Agent, and chooses an NPC._target based on hirarchies.
        /// Note: NPC has a contextless _target.
        /// </remarks>
        void SetTarget(NavTarget target);

        /// <summary> If you require stable point, just like player melee attacks,
        /// NPC Base Locomotion implementation calls this every target update.
        /// </summary>
        void StopInPlace();

        /// <summary>
        /// Takes no flag, so this member can only switch the body toward active.
        /// </summary>
        void SetRigidBodyActive();

        /// <summary>
        /// Check HasPath before GetRemainingDistance; a distance has nothing to measure against
        /// without a path.
        /// </summary>
        bool HasPath();
        float GetRemainingDistance();
    }
}
