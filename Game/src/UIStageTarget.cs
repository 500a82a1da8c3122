/*
 * A timed popup at the start of a stage or around an auto-resort shows either the stage's collect
 * targets or the auto-resort notice, then closes itself. Show stores the mode on the shared window
 * before ShowWindow, so OnShow can read it to pick which board to turn on. OnUpdate hides the
 * window 1.5 seconds after OnShow resets the timer. For GameStart, the end of the hide animation
 * puts the game into the playing state.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIStageTarget : UIWindow
{
    public enum TargetMode
    {
        AutoResort,
        GameFailed,
        SugarCrush,
        ChallengeStart,
        GameStart,
    }

    /// <summary>
    /// Each layout holds a set number of targets, one to four; m_targetItems[i, j] is slot j of
    /// layout i and is filled only for j &lt;= i.
    /// </summary>
    private Transform[] m_targetBoards = new Transform[4];
    private Transform[,] m_targetItems = new Transform[4, 4];
    private Transform m_autoResortBoard;
    private Transform m_targetBoard;
    private float m_time;
    private TargetMode m_mode;

    public override void OnCreate()
    {
        base.OnCreate();
        m_targetBoard = GetChildComponent<Transform>("TargetBoard");
        m_autoResortBoard = GetChildComponent<Transform>("AutoResortBoard");
        Transform targetItems = GetChildComponent<Transform>("TargetItem");
        for (int i = 0; i < 4; ++i)
        {
            m_targetBoards[i] = targetItems.GetChild(i);
            // Layout i has i + 1 slots, so layout 2 looks up Item1 to Item3 and leaves [2, 3]
            // null.
            for (int j = 0; j < i + 1; ++j)
            {
                m_targetItems[i, j] = m_targetBoards[i].FindChild("Item" + (j + 1));
            }
        }
    }

    public override void OnShow()
    {
		base.OnShow();
        m_autoResortBoard.gameObject.SetActive(false);
        m_targetBoard.gameObject.SetActive(false);
        if (m_mode == TargetMode.GameStart)
        {
            m_targetBoard.gameObject.SetActive(true);
            for (int i = 0; i < m_targetBoards.Length; i++)
            {
                m_targetBoards[i].gameObject.SetActive(false);
            }
            List<CollectData> targets = GlobalVars.CurStageData.CollectTargets;
            // With no targets every board stays hidden; the timer still restarts.
            if (targets.Count == 0)
            {
                m_time = 0.0f;
                return;
            }
            // With three targets the index is 2, which turns on the three-slot layout and fills
            // slots 0 to 2; the arrays hold only four layouts, so the count must be 1 to 4.
            int index = targets.Count - 1;
            m_targetBoards[index].gameObject.SetActive(true);
            for (int i = 0; i < targets.Count; i++)
            {
                UIStageInfo.RefreshTargetItem(m_targetItems[index, i], targets[i]);
            }
        }
        if (m_mode == TargetMode.AutoResort)
        {
            m_autoResortBoard.gameObject.SetActive(true);
        }
		// Restarting the timer makes the 1.5 second countdown in OnUpdate run from this showing.
		m_time = 0.0f;
    }
	
	public override void OnShowEffectPlayOver()
	{
		base.OnShowEffectPlayOver ();
		// windows is scale from zero to overshoot, so need call background rescale after show anim.
		UIGameBackground bg = UIWindowManager.Singleton.GetUIWindow<UIGameBackground> ();
        bg.Scale();
	}

    public override void OnHideEffectPlayOver()
    {
        base.OnHideEffectPlayOver();
        // Only the stage-start popup hands control to gameplay, and only once its hide animation
        // has finished.
        if (m_mode == TargetMode.GameStart)
        {
            GameLogic.Singleton.SetGameFlow(TGameFlow.EGameState_Playing);
            GameLogic.Singleton.CheckFTUE();
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
		m_time += Time.deltaTime;
        if (m_time > 1.5f)
        {
            this.HideWindow(true);
		}
    }

    public static void Show(TargetMode mode)
    {
        UIStageTarget window = UIWindowManager.Singleton.GetUIWindow<UIStageTarget>();
        // The mode must be set before ShowWindow, because OnShow branches on it.
        window.m_mode = mode;
        window.ShowWindow();
    }
}
