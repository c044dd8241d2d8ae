/*
 * Listener for a wander action that is always considered and always prepared. When engaged, it
 * sends the NPC's locomotion toward a point from GetWanderPosition and gives this action instance
 * a random duration; every other hook does nothing.
 */
using NPC;
using UnityEngine;

namespace AI
{
    public class ActionListener_Wander : ActionListener
    {
        public override bool CheckActionShouldConsider(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {
            return true;
        }

        public override void OnActionPlanned(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {

        }

        public override void OnActionEngaged(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {
            LocomotionBase locomotion = agent.baseNPC.GetLocomotion();
            // Without locomotion the NPC does not move, and the duration keeps whatever value it
            // already had.
            if (locomotion != null)
            {
                locomotion.SetTarget(new GoToPosition(locomotion.GetWanderPosition()));
                // The float Random.Range includes both ends; e.g. min 2 and max 5 gives any
                // duration from 2 to 5 seconds.
                unpacked.duration = Random.Range(locomotion.wanderDurationMin, locomotion.wanderDurationMax);
            }
        }

        public override bool CheckActionPrepared(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {
            return true;
        }

        public override void OnActionStarted(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {

        }

        public override void OnActionFailed(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {

        }

        public override void OnActionInterrupted(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {

        }

        public override void OnActionFinished(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {

        }
    }
}
