// Stand-in for spine-unity's SkeletonAnimation: a skeleton component keeping its animation state.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public AnimationState state { get; } = new AnimationState();

        public Skeleton Skeleton { get; } = new Skeleton();

        // Applies the current animations to the skeleton; nothing is drawn here.
        public void Update()
        {
        }
    }
}
