/*
 * Jolts a set of transforms back and forth for a set time. AddAShake records the start time,
 * strength and interval, and does nothing while a shake is running. Update removes the last
 * offset, flips the vertical direction and adds a new offset each time the interval passes. When
 * the time is up, it removes the last offset so the transforms return to where they started. Start
 * replaces ShakeTransforms with only this object's transform, dropping any set before it.
 */
using UnityEngine;
using System;

public class UIShaker : MonoBehaviour {

    public Transform[] ShakeTransforms;

    private float m_shakeStartTime;
    private float m_shakeTime;
    private float m_shakeLevel;
    private float m_shakeInterval;
    private float m_lastShakeTime;
    private Vector2 m_lastShakePos;
    private int m_lastShakeDir; // 1 or -1
    private bool m_isShaking;


    void Start()
    {
        ShakeTransforms = new Transform[] { transform };
    }

    public void AddAShake(float level, float time, float frequency)
    {
        if (m_isShaking)
            return;

        m_shakeStartTime = Timer.GetSysTimeSinceStartUp();
        m_shakeLevel = level;
        m_shakeTime = time;
        m_lastShakeTime = 0.0f;

        m_isShaking = true;

        m_lastShakeDir = 1;
        // Frequency is jumps per second: 20 gives 0.05 s between jumps, while 0 gives an infinite
        // interval, so nothing moves until the shake ends.
        m_shakeInterval = 1.0f / frequency;

        m_lastShakePos = Vector2.zero;
    }

    public void Update()
    {
        if (m_isShaking)
        {
            if ((Timer.GetSysTimeSinceStartUp() - m_shakeStartTime) < m_shakeTime)
            {
                if ((Timer.GetSysTimeSinceStartUp() - m_lastShakeTime) > m_shakeInterval)
                {
                    foreach (Transform transform in ShakeTransforms)
                    {
                        // The previous offset is taken off first, so offsets never pile up and
                        // only the latest one is applied.
                        transform.localPosition = new Vector3(transform.localPosition.x - m_lastShakePos.x,
                                                              transform.localPosition.y - m_lastShakePos.y,
                                                              transform.localPosition.z);
                    }

                    m_lastShakeTime = Timer.GetSysTimeSinceStartUp();

                    if (m_lastShakeDir == 1)
                        m_lastShakeDir = -1;
                    else
                        m_lastShakeDir = 1;

                    // Integer Range excludes the max, so dirX is only -1 or 0.
                    int dirX = UnityEngine.Random.Range(-1, 1);

                    // With level 1, x is 0 or -10 and y is -20 on the first jump (the direction
                    // starts at 1 and is flipped before use), then +20, then -20, and so on.
                    m_lastShakePos = new Vector2(dirX * m_shakeLevel * 10.0f, (m_lastShakeDir * m_shakeLevel * 20.0f));

                    foreach (Transform transform in ShakeTransforms)
                    {
                        transform.localPosition = new Vector3(transform.localPosition.x + m_lastShakePos.x,
                                                              transform.localPosition.y + m_lastShakePos.y,
                                                              transform.localPosition.z);
                    }
                }
            }
            else
            {
                foreach (Transform transform in ShakeTransforms)
                {
                    // The final offset is removed here, so the transforms end where the shake
                    // began.
                    transform.localPosition = new Vector3(transform.localPosition.x - m_lastShakePos.x,
                                                          transform.localPosition.y - m_lastShakePos.y,
                                                          transform.localPosition.z);
                }

                m_isShaking = false;
                m_lastShakePos = Vector2.zero;
            }
        }
    }
}
