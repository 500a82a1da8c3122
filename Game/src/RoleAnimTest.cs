/*
 * AnimTest for the main role. It reports the chosen animation as an integer and sets idleState on
 * the animator in Init.
 */
using UnityEngine;


public class RoleAnimTest : AnimTest {
    public EMainRoleAnimation anim;
    // Use this for initialization
    override public void Init()
    {
        base.Init();

        animator.SetBool("idleState",true);
    }
    override public int GetAnim()
    {
        return (int)anim;
    }
}
