/*
 * Launch keeps the launcher, sizes the screen and runs Init. Each later Update runs one loading
 * step a frame and then polls CheckLoadingFinished until it enters the Login state.
 * ChangeStateNextFrame queues a change that DoUpdate applies before timers, the state and the
 * windows update. Pause and quit both save DB.
 */
using System.Collections;
using UnityEngine;

// The application behind the launcher: screen size, loading steps, the running state and its changes.
public abstract class BaseApplication
{
    private const int LoadingStepCount = 6;

    public static BaseApplication BaseSingleton { get; private set; }

    public int Width;
    public int Height;
    public float Factor3D;
    public bool IsWideMode;
    public State mCurGameState;

    protected bool m_bLoadingFinished;

    private MonoBehaviour m_launcher;
    private int m_loadingStep;
    /// <summary>
    /// -1 means nothing is queued; any value from 0 up is a state enum that the next DoUpdate
    /// applies.
    /// </summary>
    private int m_nextState = -1;

    protected BaseApplication()
    {
        BaseSingleton = this;
    }

    public abstract void CalcWH();

    public abstract void OnLoadingSteps(int step);

    public abstract bool CheckLoadingFinished();

    public abstract void EnterLoading();

    protected abstract State DoCreateState(int stateEnum);

    protected abstract void InitAdsAdapter();

    public void Launch(MonoBehaviour launcher)
    {
        m_launcher = launcher;
        CalcWH();
        Init();
    }

    public virtual void Init()
    {
        // Before the loading steps: the HUD (step 6) and step 6 itself use GlobalVars.Ads.
        InitAdsAdapter();
    }

    // One loading step a frame, then the first state once loading reports finished.
    public void Update()
    {
        if (!m_bLoadingFinished)
        {
            if (m_loadingStep < LoadingStepCount)
            {
                // Counted up before the call, so subclasses see steps 1 through 6; from the
                // seventh frame on, the else branch polls CheckLoadingFinished.
                m_loadingStep++;
                OnLoadingSteps(m_loadingStep);
            }
            else if (CheckLoadingFinished())
            {
                m_bLoadingFinished = true;
                ChangeState((int)StateEnum.Login);
            }
        }
        DoUpdate();
    }

    protected virtual void DoUpdate()
    {
        if (m_nextState >= 0)
        {
            int next = m_nextState;
            // Cleared before ChangeState, so a new state that queues another change during its
            // init keeps that request for the next frame.
            m_nextState = -1;
            ChangeState(next);
        }
        Timer.Update();
        mCurGameState.Update();
        UIWindowManager.Singleton.Update();
    }

    public virtual void FixedUpdate()
    {
        // No state exists until loading finishes and Login is entered.
        if (m_bLoadingFinished)
        {
            mCurGameState.FixedUpdate();
        }
    }

    public void ChangeState(int stateEnum)
    {
        if (mCurGameState != null)
        {
            mCurGameState.DoDeInitState();
        }
        // The old state is torn down before the new one is made, and the new one gets OnCreate
        // before DoInitState.
        mCurGameState = DoCreateState(stateEnum);
        mCurGameState.OnCreate();
        mCurGameState.DoInitState();
    }

    public void ChangeStateNextFrame(int stateEnum)
    {
        m_nextState = stateEnum;
    }

    // The application is not a MonoBehaviour: coroutines run on the launcher.
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        return m_launcher.StartCoroutine(routine);
    }

    public virtual void OnApplicationPause(bool bPause)
    {
        if (bPause)
        {
            DB.Save();
        }
    }

    public virtual void OnApplicationQuit()
    {
        DB.Save();
    }
}
