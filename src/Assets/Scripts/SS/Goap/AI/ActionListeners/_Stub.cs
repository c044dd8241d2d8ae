/*
 * Listener whose hooks all do nothing, with both checks returning true, so an action using it is
 * always considered and prepared and runs without side effects.
 */
using UnityEngine;

namespace AI
{
    public class _Stub : ActionListener
    {
        public override bool CheckActionShouldConsider(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {
            // Never filters an action out during consideration.
            return true;
        }

        public override void OnActionPlanned(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {

        }

        public override void OnActionEngaged(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {

        }

        public override bool CheckActionPrepared(UnpackedAction unpacked, SmartObject obj, Agent agent)
        {
            // Never holds an action back as unprepared.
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
