/*
 * Runs an action once, on the first Update after accumulated frame time exceeds the total;
 * NotifyDestroy cancels it. Update does nothing unless its owner calls it each frame.
 */
using System;
using UnityEngine;

public class PrivateTimer {
    private float m_time;
    private float m_totalTime;
    private Action m_nextAction;
    private bool m_active;

    public PrivateTimer(float totalTime,Action nextAction) {
        m_active=true;
        m_totalTime=totalTime;
        m_nextAction=nextAction;
    }

    public void Update() {
        if(!m_active) {
            return;
        }
        m_time+=Time.deltaTime;
        if(m_time>m_totalTime) {
            m_nextAction();
            m_active=false;
            m_nextAction=null;
        }
    }

    public void NotifyDestroy() {
        m_active=false;
        m_nextAction=null;
    }
}
