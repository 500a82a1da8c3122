// Stand-in for Spine's AnimationState: the animation playing on each track.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> m_tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry(animationName, loop);
            m_tracks[trackIndex] = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            m_tracks.Remove(trackIndex);
        }

        // The entry playing on the track, or null when the track is empty.
        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            m_tracks.TryGetValue(trackIndex, out entry);
            return entry;
        }
    }

    public class TrackEntry
    {
        public TrackEntry(string animationName, bool loop)
        {
            AnimationName = animationName;
            Loop = loop;
        }

        public string AnimationName { get; }

        public bool Loop { get; }
    }
}
