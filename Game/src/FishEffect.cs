/*
 * Flies a copy of a sprite to a point on screen in stages, driven by timers and tweens. One second
 * after Start, StartRotate straightens and shrinks the sprite, and WaitToMove then marks it ready.
 * Update starts the flight only while the static flyEffectWait is clear, so only one effect flies
 * at a time. FlyEnd clears the flag, plays the shrink state, and half a second later destroys the
 * object and calls OnFlyEnd.
 */
using UnityEngine;

public class FishEffect : MonoBehaviour {
    public UISprite flyimg;
    /// <summary>
    /// Active Animator
    /// state 0 初始
    /// state 1 拉伸
    /// state 2 缩小
    /// </summary>
    public Animator anim;
    [System.NonSerialized]
    public System.Action OnFlyEnd;
    [System.NonSerialized]
    public System.Action OnBeforeFly;
    [System.NonSerialized]
    public Transform destTrans;
    [System.NonSerialized]
    public Camera camera;
    TweenPosition tp;
    TweenScale ts;
    TweenRotation tr;
    bool m_readyToMove = false;
    bool m_flying = false;
    private PrivateTimer m_timer;

    public static bool flyEffectWait = false;
    // Use this for initialization
	void Start () {
        tp = GetComponent<TweenPosition>();
        ts = GetComponent<TweenScale>();
        tr = GetComponent<TweenRotation>();
        tp.enabled = false;
        tp.from = transform.localPosition;
        tp.duration = 0.6f;
        // destTrans and camera must be assigned before Start runs, because the destination is
        // computed here only once.
        tp.to = GameUtil.GetUIObjectScreenPos(destTrans, camera);
        m_timer = new PrivateTimer(1, StartRotate);
	}

    void OnDestroy()
    {
        if (m_timer != null)
        {
            m_timer.NotifyDestroy();
        }
        // An effect destroyed mid-flight lets the next one fly.
        if (m_flying)
        {
            flyEffectWait = false;
        }
    }
    // Update is called once per frame
    void Update ()
    {
        if (m_timer != null)
        {
            // The timer is polled before the wait check, so rotation and end timers keep running
            // while another effect is flying.
            m_timer.Update();
        }

        if (flyEffectWait)        
            return;

        if (m_readyToMove)
        {
            StartMove();
            m_readyToMove = false;
        }
	
	}

    void StartRotate()
    {
        Vector3 angle = transform.localRotation.eulerAngles;
        // A slight clockwise tilt reads near 360; turning from its negative takes the short way.
        if (angle.z > 180)
        {
            // For example, 350 becomes -10, so the tween turns 10 degrees instead of 350.
            angle.z -= 360;
        }
        if (Mathf.Abs(angle.z) > 0.001f)
        {
            tr.from = angle;
            tr.to = Vector3.zero;
            tr.enabled = true;
            EventDelegate.Set(tr.onFinished, WaitToMove);
        }
        else
        {
            WaitToMove();
        }

        float tarScale = 0.6f;
        if (transform.localScale.x > tarScale)
        {
            ts.from = transform.localScale;
            ts.to = new Vector3(tarScale, tarScale, 1);
            // The shrink uses the rotation tween's duration even when the rotation was skipped.
            ts.duration = tr.duration;
            ts.enabled = true;
        }
    }

    void WaitToMove()
    {
        m_readyToMove = true;
        anim.SetInteger("state", 1);
    }

    void StartMove()
    {
        flyEffectWait = true;
        m_flying = true;
        tp.ResetToBeginning();
        tp.PlayForward();

        if (OnBeforeFly != null)
        {
            OnBeforeFly();
        }
        // Cleared so the callback fires only once.
        OnBeforeFly = null;
        ts.from = transform.localScale;
        ts.ResetToBeginning();
        // Sets the final scale from a height of 108. For example, a sprite height of 54 gives a
        // scale of 2.
        float scale = 108.0f / flyimg.height;
        ts.to = new Vector3(scale, scale, 1);
        ts.enabled = true;
        ts.duration = tp.duration;
        // FlyEnd runs 0.3 seconds after the 0.6 second move tween ends.
        m_timer = new PrivateTimer(tp.duration + 0.3f, FlyEnd);
    }

    void FlyEnd()
    {
        flyEffectWait = false;
        m_flying = false;
        anim.SetInteger("state", 2);
        m_timer = new PrivateTimer(0.5f, () =>
            {
                Destroy(gameObject);
                if (OnFlyEnd != null)
                {
                    OnFlyEnd();
                }
            });
    }

    public void SetSprite(UISprite orginSprite)
    {
        flyimg.spriteName = orginSprite.spriteName;
        flyimg.MakePixelPerfect();

        // Scales the pixel-perfect image to the original's height. For example, 60 over 120 gives
        // 0.5.
        float scale = (float)orginSprite.height / flyimg.height;
        transform.localScale = new Vector3(scale, scale, 1);
        transform.localRotation = orginSprite.transform.localRotation;
    }
}
