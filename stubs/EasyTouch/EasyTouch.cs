// Stand-in for EasyTouch's EasyTouch: gesture events made from the player's touches and drags.
using System;
using UnityEngine.StandIn;

namespace HedgehogTeam.EasyTouch
{
    public class EasyTouch
    {
        public static event Action<Gesture> On_TouchStart;
        public static event Action<Gesture> On_Swipe;
        public static event Action<Gesture> On_SwipeEnd;
        public static event Action<Gesture> On_PinchIn;
        public static event Action<Gesture> On_PinchOut;

        private static bool m_enableUIDetection;
        private static bool m_enable2FingersGesture;
        private static float m_longTapTime;

        static EasyTouch()
        {
            Player.TouchStarted += position => On_TouchStart?.Invoke(new Gesture { position = position });
            Player.Dragging += (position, delta) => On_Swipe?.Invoke(new Gesture { position = position, deltaPosition = delta });
            Player.DragEnded += (position, totalDelta) => On_SwipeEnd?.Invoke(new Gesture { position = position });
            // Two-finger gestures only while the game has them on: fingers moving apart pinch out, together pinch in.
            Player.Pinching += delta =>
            {
                if (m_enable2FingersGesture)
                {
                    (delta > 0 ? On_PinchOut : On_PinchIn)?.Invoke(new Gesture { deltaPinch = Math.Abs(delta) });
                }
            };
        }

        /// <summary>
        /// The flag is only stored. Unlike EasyTouch, neither this nor the long-tap time changes
        /// any event here, and no long-tap or over-UI data is given.
        /// </summary>
        public static void SetEnableUIDetection(bool enable)
        {
            m_enableUIDetection = enable;
        }

        public static void SetEnable2FingersGesture(bool enable)
        {
            m_enable2FingersGesture = enable;
        }

        public static void SetLongTapTime(float time)
        {
            m_longTapTime = time;
        }
    }
}
