// Stand-in for Spine's Skeleton: the bones of a skeleton animation; nothing is drawn here.
namespace Spine
{
    public class Skeleton
    {
        // Puts the bones back in their setup pose; there are no bones to move here.
        public void SetToSetupPose()
        {
        }
    }
}
