/*
 * Gives the AnimTest base the cat animation chosen in the inspector, as an integer.
 */
using UnityEngine;

public class CatAnimTest : AnimTest {
    public ECatAnimation anim;
    public override int  GetAnim()
    {
        return (int)anim;
    }

}
