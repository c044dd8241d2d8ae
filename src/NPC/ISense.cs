using System.Collections.Generic;
using UnityEngine;

namespace NPC
{
    public interface ISense
    {
        void SetParentNPC(NPCBase parent);
        NPCBase GetParentNPC();

        /// <summary> Sense class, an aggro agent may utilize this value in its decision tree. </summary>
        List<GameObject> GetKnownPlayers();
        
        /// <summary> Sense class, an aggro agent may utilize this value in its decision tree. </summary>
        bool IsObjectInSight(GameObject obj);

        /// <summary>
        /// Takes no argument, and this interface has no member to undo it.
        /// </summary>
        void SetBlind();
    }
}
