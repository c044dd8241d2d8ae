using UnityEngine;


/// <summary> Interface for "hiding" NPC expression - right now we toggle the entire 
/// GameObject, or grab the renderer when we are given flags to toggle "M_VISIBLE". 
/// Grabbing the renderer, determines the material to assign from one of our choices 
/// in the editor.</summary>
namespace NPC
{
    public interface IExpression
    {
        void SetParentNPC(NPCBase parent);
        NPCBase GetParentNPC();
        /// <summary>
        /// SetVisible and SetSilent take no flag, so a call carries no on/off state from the
        /// caller.
        /// </summary>
        void SetVisible();
        void SetSilent();
        void PlaySound();
        void PlaySoundRandom();
        void ForcePlayAnimation();

        void PlayDeathAnimation();
    }
}
