using UnityEngine;

/// <summary>
/// Hands control back to the player when the animator leaves this state.
/// </summary>
public class PlayerResetAnimation : StateMachineBehaviour
{
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The Animator must sit on a direct child of the object that holds PlayerController.
        PlayerController pc = animator.transform.parent.gameObject.GetComponent<PlayerController>();
        pc.State = PlayerController.PlayerState.canInput; //do this instead so can set state in pc first before animations causing weirdness like overworld canInput does
    }
}
