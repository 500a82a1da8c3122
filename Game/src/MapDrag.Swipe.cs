using UnityEngine;
using HedgehogTeam.EasyTouch;

/// <summary>
/// Swipe part of MapDrag: a swipe pans the terrain, and when it ends the terrain glides on and slows down.
/// </summary>
public partial class MapDrag
{
    // Terrain speed of the last swipe frame, in UI units per second.
    private Vector2 m_swipeVelocity;

    void OnSwipe(Gesture ges)
    {
        if (!MapGlobal.MapEnable)
        {
            return;
        }
        // Screen pixels to UI units: the UI root is CastleApplication.Height units high.
        float adjust = (float)CastleApplication.Singleton.Height / Screen.height;
        Vector2 delta = ges.deltaPosition * adjust;
        transform.localPosition += (Vector3)delta;
        m_swipeVelocity = delta / Time.deltaTime;
    }

    void OnSwipeEnd(Gesture ges)
    {
        if (!MapGlobal.MapEnable)
        {
            return;
        }
        speed = m_swipeVelocity.magnitude;
        speedVec = m_swipeVelocity.normalized;
        acceleration = GlideDeceleration;
        isAcceleration = speed > 0;
        m_swipeVelocity = Vector2.zero;
    }
}
