using UnityEngine;

/// <summary>
/// Flight physics of an attracted fly effect: start speed and gravity until startTime +
/// startAttractWaitTime, then pulled toward attractor.
/// </summary>
public class FlyAttractor
{
    public Vector2 attractor;
    public float attractorAcc;
    public float gravity;
    public float startTime;
    public float startAttractWaitTime;
    public Vector2 startSpeed;
}
