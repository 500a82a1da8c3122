using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game and system clocks and delayed calls. The application calls Update once a frame: it
/// advances the game clock (scaled by CapsConfig.Instance.GameSpeed) and runs due delayed calls.
/// </summary>
public static class Timer
{
    private class DelayFunc
    {
        public float time;
        public Action func;
    }

    private static float m_gameTime;
    private static List<DelayFunc> m_delayFuncs = new List<DelayFunc>();
    private static Dictionary<int, System.Diagnostics.Stopwatch> m_tickers = new Dictionary<int, System.Diagnostics.Stopwatch>();

    public static float GetGameTimeSinceStartUp()
    {
        return m_gameTime;
    }

    public static float GetSysTimeSinceStartUp()
    {
        return Time.realtimeSinceStartup;
    }

    public static long millisecondNow()
    {
        return (long)(Time.realtimeSinceStartup * 1000);
    }

    /// <summary>
    /// Calls func once, seconds of system time from now.
    /// </summary>
    public static void AddDelayFunc(float seconds, Action func)
    {
        m_delayFuncs.Add(new DelayFunc { time = GetSysTimeSinceStartUp() + seconds, func = func });
    }

    public static void Update()
    {
        m_gameTime += Time.deltaTime * CapsConfig.Instance.GameSpeed;
        float now = GetSysTimeSinceStartUp();
        // Calls added by a running call wait for a later frame.
        foreach (DelayFunc delay in m_delayFuncs.ToArray())
        {
            if (delay.time <= now)
            {
                m_delayFuncs.Remove(delay);
                delay.func();
            }
        }
    }

    public static void StartTicker(int id)
    {
        m_tickers[id] = System.Diagnostics.Stopwatch.StartNew();
    }

    /// <summary>
    /// Logs msg with the milliseconds since StartTicker(id).
    /// </summary>
    public static void LogTick(int id, string msg)
    {
        Debug.Log(msg + ": " + m_tickers[id].ElapsedMilliseconds + " ms");
    }
}
