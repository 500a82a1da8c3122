/*
 * Animator state behaviour that sets a static flag when the Ready state is entered. On entering
 * Normal it clears the flag and resets the state parameter to 0.
 */
using UnityEngine;

public class EnergyAnimController : StateMachineBehaviour {
    public static bool IsReady = false;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

        if (stateInfo.IsName("Normal") == true)
        {
            IsReady = false;
            animator.SetInteger("state", 0);
        }

        if (stateInfo.IsName("Ready") == true)
        {
            IsReady = true;
        }
    }
}
