using System;
using UnityEngine;

/// <summary>
/// The request for one FlyEffectManager animation: which preset, image and sound, and the values
/// that override the preset's.
/// </summary>
public class AnimParameter
{
    public string effectName;
    public string imgName;
    public string audio;
    public Action callback;
    public float delay;
    public float duration;
    public float alphaDuration;
    public float alphaDely;
    public float alphaFrom;
    public float alphaTo;
    public float posDuration;
    public float posDely;
    public float scaleDuration;
    public float scaleDely;
    public float roattionDuration;
    public float rotationDely;
    public bool justImg;
    public EffectSprite spriteAtlast;
    public Vector3 posFrom;
    public Vector3 posTo;
    public Vector3 scaleFrom;
    public Vector3 scaleTo;
    public Vector3 rotationFrom;
    public Vector3 rotationTo;
}
