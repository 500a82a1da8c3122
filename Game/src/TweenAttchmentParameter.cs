/*
 * Inspector data only. There are four animation channels, alpha, position, scale and rotation,
 * each with a use switch, a duration, a delay, a UITweener.Style and an AnimationCurve. Alpha,
 * scale and rotation have from and to values; position has a move offset and posReverse. A
 * particle has its own position and time.
 */
using UnityEngine;

/// <summary>
/// An attachment-animation preset, set in the CurvesManager prefab and looked up by lower-case
/// attachName.
/// </summary>
public class TweenAttchmentParameter : MonoBehaviour
{
    /// <summary>
    /// attachName defaults to "default". The other fields keep their type defaults (false, zero,
    /// null) until set in the prefab.
    /// </summary>
    public string attachName = "default";
    public bool hideSelfOnPlay;
    public bool useAlpha;
    public bool usePos;
    public bool posReverse;
    public bool useScale;
    public bool useRotation;
    public bool delyButShow;
    public Vector2 spriteSize;
    public GameObject particle;
    public Vector3 particlePos;
    public Vector3 posMoveOffset;
    public Vector3 scaleFrom;
    public Vector3 scaleTo;
    public Vector3 rotationFrom;
    public Vector3 rotationTo;
    public float particleTime;
    public float totalTime;
    public float alphaDuration;
    public float alphaDely;
    public float alphaFrom;
    public float alphaTo;
    public float posDuration;
    public float posDely;
    public float scaleDuration;
    public float scaleDely;
    public float rotationDuration;
    public float rotationDely;
    public float callbackTime;
    public UITweener.Style alphaType;
    public UITweener.Style posType;
    public UITweener.Style scaleType;
    public UITweener.Style rotationType;
    public AnimationCurve alphaCure;
    public AnimationCurve posCure;
    public AnimationCurve scaleCure;
    public AnimationCurve rotationCure;
}
