// Stand-in for EasyTouch's Gesture: where a touch is and how it moved.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 position;
        // Movement since the last frame, in screen pixels.
        public Vector2 deltaPosition;
        public float deltaPinch;
    }
}
