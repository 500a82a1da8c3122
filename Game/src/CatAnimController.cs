/*
 * When one of the cat's one-shot animator states ends, this resets the animator's "state" and
 * "animation" integers so the cat settles back into a resting state.
 */
using UnityEngine;

// Add Idle -> Others animator controller behaviour
public class CatAnimController : StateMachineBehaviour
{
	// When exit a state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(stateInfo.IsName("eat")|| stateInfo.IsName("shake")|| stateInfo.IsName("jump"))
        {
            animator.SetInteger("state", 0);
            animator.SetInteger("animation", 0);
        }
        // The state values follow CatController.ChangeAnimState (0 idle, 1 sit, 2 lie_stomach), so
        // each group returns to its own posture.
        if(stateInfo.IsName("sit_lick_claw")|| stateInfo.IsName("sit_wag_tail")|| stateInfo.IsName("sit_yawn"))
        {
            animator.SetInteger("state", 1);
            animator.SetInteger("animation", 3);
        }
        if(stateInfo.IsName("lie_stomach_lick_claw")|| stateInfo.IsName("lie_stomach_yawn"))
        {
            animator.SetInteger("state", 2);
            animator.SetInteger("animation", 7);
        }
    }
}
