/*
 * Shows the in-level quit popup, which lists the stage's collect targets with their progress
 * before the player chooses to keep playing or give up. OnCreate caches four target boards, one
 * for each possible number of targets, along with their item slots. OnShow enables the board that
 * matches the current stage's target count and fills its slots. Ending the game logs failure
 * analytics in normal mode, closes the popup and returns to the map.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIQuitGame:UIWindow
{
	/// <summary>
	/// Board i is the layout for i + 1 collect targets.
	/// </summary>
	private Transform[] m_targetBoards = new Transform[4];
	/// <summary>
	/// Only the slots [i, 0..i] are filled, giving a triangular layout. For example, board 2 holds
	/// Item1 to Item3.
	/// </summary>
	private Transform[,] m_targetItems = new Transform[4, 4];

	#region UI-LifeTime

	public override void OnCreate ()
	{
		base.OnCreate ();
		this.AddChildComponentMouseClick ("PlayOnBtn", OnPlayOnBtn);
		this.AddChildComponentMouseClick ("EndGameBtn", OnEndGameBtn);

		// Target
		Transform targetItemBoard = this.GetChildComponent<Transform> ("TargetItem");
		for (int i = 0; i < 4; ++i)
		{
			// Boards are taken by child order under TargetItem, so the first four children must be
			// ordered by target count.
			m_targetBoards [i] = targetItemBoard.GetChild (i);
			for (int j = 0; j < i + 1; ++j)
			{
				m_targetItems [i, j] = m_targetBoards [i].FindChild ("Item" + (j + 1));
			}
		}
	}

	public override void OnShow ()
	{
		base.OnShow ();
		CameraEffectManager.Singleton.BlurGameArea (true, false, true);
		// All boards are hidden first so that only the board for this stage's target count is
		// shown.
		for (int i = 0; i < m_targetBoards.Length; ++i)
		{
			m_targetBoards [i].gameObject.SetActive (false);
		}
		List<CollectData> collects = GlobalVars.CurStageData.CollectTargets;
		// Expects 1 to 4 collect targets. For example, 3 targets select board index 2 and its
		// slots Item1 to Item3.
		int index = collects.Count - 1;
		m_targetBoards [index].gameObject.SetActive (true);
		for (int i = 0; i < collects.Count; ++i)
		{
			// Each slot receives the matching target from the playing stage data together with the
			// one from the current stage definition.
			UIGameEnd.RefreshTargetItem (m_targetItems [index, i], GameLogic.Singleton.PlayingStageData.CollectTargets[i], collects [i]);
		}
	}

	public override void OnHide ()
	{
		base.OnHide ();
		CameraEffectManager.Singleton.BlurGameArea (false, false, false);
	}

	#endregion

	#region ClickButton

	void OnPlayOnBtn ()
	{
		GameState.Instance.ClosePopUpWindow ();
	}

	void OnEndGameBtn ()
	{
		int playCount = DB.GetInt("StageTryTime");
		// Failure analytics, including the stored "StageTryTime" count, are sent only in normal
		// mode and only when analytics is enabled.
		if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal)
		{
			if(GameEnviroment.Instance.EnableGA)
			{
				GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent(string.Format ("Stage{0}Fail:Quit", GlobalVars.CurStageNum));
				GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent(string.Format ("Stage{0}Fail,TryTime:{1}", GlobalVars.CurStageNum, playCount));
				GameStat.GALevelProgressEvent(GameAnalyticsSDK.GAProgressionStatus.Fail);
			}
		}

		// The popup is closed before returning to the map, and the "life" count is added
		// afterwards.
		GameState.Instance.ClosePopUpWindow();
		GameState.Instance.BackToMap();
		AdjustManager.Singleton.AddCount ("life");
	}

	#endregion
}
