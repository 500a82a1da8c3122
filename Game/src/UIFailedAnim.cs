/*
 * Plays a two-stage failure animation on the "girl" Spine skeleton each time the window is shown:
 * "failed1" plays once, and one second later "failed2" starts looping.
 */
using UnityEngine;
using Spine.Unity;

public class UIFailedAnim : UIWindow
{
    private SkeletonAnimation m_girl;

    public UIFailedAnim()
        :base("UIFailedAnim")
    { }
	
	public override void OnCreate ()
	{
        base.OnCreate();

        m_girl = GetChildComponent<SkeletonAnimation>("girl");
	}

    public override void OnShow()
    {
        base.OnShow();

        // The skeleton is reset to its setup pose and track 0 is cleared first, so the clip starts
        // cleanly even when the window is shown again.
        m_girl.Skeleton.SetToSetupPose();
        m_girl.state.ClearTrack(0);
        m_girl.state.SetAnimation(0, "failed1", false);
        m_girl.Update();

        // The one-second delay is not tied to the length of "failed1".
        Timer.AddDelayFunc(1f, () =>
        {
            m_girl.Skeleton.SetToSetupPose();
            m_girl.state.ClearTrack(0);
            m_girl.state.SetAnimation(0, "failed2", true);
            m_girl.Update();
        });
    }
}
