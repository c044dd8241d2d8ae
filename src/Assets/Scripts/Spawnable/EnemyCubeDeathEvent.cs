using UnityEngine;

public class EnemyCubeDeathEvent : StateMachineBehaviour
{
    // Method is called when the top-level animation completes.
    // Here, it is set to destroy the object the animator is on (the enemy
    // that triggers it)
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject parent = animator.gameObject;
        if (parent != null)
        {
            // An enemy goes through NPCBase.Destroy so that its aggro is removed.
            NPC.NPCBase npc = parent.GetComponent<NPC.NPCBase>();
            // Objects without NPCBase are destroyed directly.
            if (npc != null) npc.Destroy(); else Destroy(parent);
        }
    }
}
