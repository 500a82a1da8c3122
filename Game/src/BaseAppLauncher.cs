/*
 * Unity calls these hooks; Start builds the application through the subclass's CreateApp and
 * launches it, and each later hook forwards to it.
 */
using UnityEngine;

// The component the engine starts: makes the application and drives it frame by frame.
public abstract class BaseAppLauncher : MonoBehaviour
{
    private BaseApplication m_app;

    protected abstract BaseApplication CreateApp();

    private void Start()
    {
        m_app = CreateApp();
        m_app.Launch(this);
    }

    private void Update()
    {
        // Escape reaches the running state before m_app.Update can apply a queued state change.
        if (Input.GetKeyDown(KeyCode.Escape) && m_app.mCurGameState != null)
        {
            m_app.mCurGameState.OnBackKey();
        }
        m_app.Update();
    }

    private void FixedUpdate()
    {
        m_app.FixedUpdate();
    }

    private void OnApplicationPause(bool pause)
    {
        m_app.OnApplicationPause(pause);
    }

    private void OnApplicationQuit()
    {
        m_app.OnApplicationQuit();
    }
}
