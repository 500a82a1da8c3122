/*
 * Gives each fly-animation preset a place in the inspector: it is a Unity component made only of
 * public fields, with no methods, so each prefab that carries it sets its own values and other
 * code reads them.
 */
using UnityEngine;

/// <summary>
/// A fly-animation preset, set in the CurvesManager prefab and looked up by lower-case curveName;
/// a blank one is the "default" preset: a plain flight that lands.
/// </summary>
public class FlyEffectAnimationParameter : MonoBehaviour
{
    public string curveName = "default";
    public string shadowImg;
    public string audioName;
    /// <summary>
    /// Of the floats, only this one has a non-zero default (0.5); every other duration, delay, time
    /// and alpha starts at 0 unless set on the prefab.
    /// </summary>
    public float flyDuration = 0.5f;
    public float flyDely;
    public float trailingDuration;
    public float movingScaleDuration;
    public float movingRotationDuration;
    public float movingAlphaDuration;
    public float movingAlphaFrom;
    public float movingAlphaTo;
    public float finishedAlphaDuration;
    public float finishedScaleDuration;
    public float finishedRotationDuration;
    public float finishedAlphaDely;
    public float finishedScaleDely;
    public float finishedRotationDely;
    public float finishedAlphaFrom;
    public float finishedAlphaTo;
    public float arrivedDuration;
    public float audioTime;
    public float callbackTime;
    /// <summary>
    /// Of the bools, only useMoving starts true; every other use flag starts false, so each extra
    /// scale, rotation, alpha, curve or moving-object step has to be switched on per preset.
    /// </summary>
    public bool useMoving = true;
    public bool withCurveFly;
    public bool useMovingScale;
    public bool useMovingRatation;
    public bool useMovingAlpha;
    public bool useFinishedScale;
    public bool useFinishedAlpha;
    public bool useFinishedRotation;
    public bool useMovingObj;
    public Vector2 flySize;
    public Vector2 shadowSize;
    public Vector3 curvePosTo;
    public Vector3 movingScaleFrom;
    public Vector3 movingScaleTo;
    public Vector3 movingRotationFrom;
    public Vector3 movingRotationTo;
    public Vector3 shadowOffSet;
    public Vector3 finishedScaleFrom;
    public Vector3 finishedScaleTo;
    public Vector3 finishedRotationFrom;
    public Vector3 finishedRotationTo;
    public AnimationCurve movingPos;
    public AnimationCurve curvePos;
    public AnimationCurve movingScale;
    public AnimationCurve movingRatation;
    public AnimationCurve movingAlpha;
    public AnimationCurve finishedScale;
    public AnimationCurve finishedRotation;
    public AnimationCurve finishedAlpha;
    public CurveFlyCase curveFlyCase;
    /// <summary>
    /// Unset, these three take the zero value of UITweener.Style.
    /// </summary>
    public UITweener.Style movingScaleType;
    public UITweener.Style movingRotationType;
    public UITweener.Style movingAlphaType;
    public GameObject trailing;
    public GameObject arrivedEffect;
    public GameObject movingObj;
}
