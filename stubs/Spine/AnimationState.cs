// Stand-in for Spine's AnimationState: the animation playing on each track.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        private readonly Dictionary<int, string> m_tracks = new Dictionary<int, string>();

        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            m_tracks[trackIndex] = animationName;
        }

        public void ClearTrack(int trackIndex)
        {
            m_tracks.Remove(trackIndex);
        }
    }
}
