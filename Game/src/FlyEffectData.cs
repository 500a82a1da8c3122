/*
 * Holds one effect's references, tweeners and timings as plain public fields with no behaviour of
 * its own, so whichever code creates an instance fills it and later reads the same object back.
 */
using System;
using UnityEngine;

/// <summary>
/// One flying or attached effect of FlyEffectManager: its objects, tweeners, flight values and
/// timings.
/// </summary>
public class FlyEffectData
{
    public UISprite sprite;
    public UISprite shadow;
    public Transform trans;
    public Transform trailing;
    public Transform arrivedEffect;
    public Transform tweenAttachTrans;
    public GameObject tweenParticle;
    public ParticleSystem particle;
    public string partileName;
    public string audioName;
    public TweenPosition posTweener;
    public TweenPosition curvePosTweener;
    public TweenScale scaleTweener;
    public TweenScale shadowScaleTweener;
    public TweenAlpha alphaTweener;
    public TweenRotation rotationTweener;
    public EffectSprite effectSprite;
    public EffectCase effectCase;
    public FlyAttractor attractor;
    public Vector2 curSpeed;
    /// <summary>
    /// A parameterless System.Action, the reason this file imports System.
    /// </summary>
    public Action action;
    public float effectWaitTime;
    public float startTime;
    public float lifeTime;
    public float duration;
    public float displayDelyTime;
    public float audioTime;
    public float callbackTime;
    public float finishedTweenerLifeTime;
    public float flyTweenerLifeTime;
    public float tweenParticleTime;
    public Vector3 start;
    public Vector3 end;
    public bool playingTrailing;
}
