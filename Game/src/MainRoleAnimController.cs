/*
 * Keeps the main role's animator bools in step with its state machine. Entering idle or sit sets
 * that state's bool and "sitSignal", and clears a pending "idle" trigger. Leaving idle or sit
 * clears that bool and resets its trigger, while leaving any other state clears "AnimSignal".
 */
using UnityEngine;

// Add animator controller behaviour
public class MainRoleAnimController : StateMachineBehaviour
{
	// When enter a state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(stateInfo.IsName("idle"))
        {
            animator.SetBool("idleState", true);
            // Resetting the trigger on entry stops a trigger that is still set from firing the
            // transition again.
            animator.ResetTrigger("idle");
            animator.SetBool("sitSignal", false);
        }
        if(stateInfo.IsName("sit"))
        {
            animator.SetBool("sitState", true);
            animator.ResetTrigger("idle");
            animator.SetBool("sitSignal", true);
        }

    }

    // When exit a state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(stateInfo.IsName("idle"))
        {
            animator.SetBool("idleState", false);
            animator.ResetTrigger("idle");
        }
        else if(stateInfo.IsName("sit"))
        {
            animator.SetBool("sitState", false);
            animator.ResetTrigger("sit");
        }
        else
        {
            animator.SetBool("AnimSignal", false);
        }
    }
}
