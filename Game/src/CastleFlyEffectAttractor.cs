/*
 * Copies the flight parameters set in the inspector into attractor records and stamps each record
 * with the current real time as its start. ToCastleAttractor carries the full 2D gravity, scale
 * and resistance. ToAttractor keeps only the vertical gravity component and leaves out scale and
 * resistance.
 */
using UnityEngine;

public class CastleFlyEffectAttractor : MonoBehaviour {
    public float attractorAcc;
    public float startAttractWaitTime;
    public Vector2 gravity;
    /// <summary>
    /// Only the castle attractor receives this value.
    /// </summary>
    public float resistance=2.0f;
    public Vector2 startSpeed;
    public Vector3 scale;

    public CastleFlyEffectManager.CastleFlyAttractor ToCastleAttractor()
    {
        return new CastleFlyEffectManager.CastleFlyAttractor
        {
            attractorAcc = attractorAcc,
            startAttractWaitTime = startAttractWaitTime,
            gravity = gravity,
            startTime = Time.realtimeSinceStartup,
            startSpeed = startSpeed,
            scale = scale,
            resistance = resistance
        };
    }


    public FlyAttractor ToAttractor()
    {
        return new FlyAttractor
        {
            attractorAcc = attractorAcc,
            startAttractWaitTime = startAttractWaitTime,
            gravity = gravity.y,
            startTime = Time.realtimeSinceStartup,
            startSpeed = startSpeed
        };
    }
}
