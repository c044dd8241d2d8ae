using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace AI
{
    /// <summary> Data-container class, simply containing one action pool named action pool. </summary>
    [System.Serializable]
    public class ActionPool
    {
        /// <summary>
        /// Not initialized here. An ActionPool created from code rather than deserialized keeps
        /// this null until it is assigned.
        /// </summary>
        public List<PackedAction> actions;
        /// <summary> AP_ALWAYS should surface as default, but all pools are valid. </summary>
        public ActionPoolTypes poolType;
    }
}
