/*
 * Runs the stage-win popup. Show works out the coin reward, pops the window up and grants a heart.
 * OnShow plays the win sound and then picks one of three things: the rating panel, a one-time
 * go-to-store prompt or an interstitial ad. It also sends analytics and sets up the video reward
 * button. Closing runs star and coin fly effects; when both have ended, FlyEnd unlocks the next
 * stage if this was the newest one and goes back to the map. A watched video doubles the coin
 * target, and OnUpdate counts the label up toward it.
 */
using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;
using UnityEngine;

public class UIStageWin : UIWindow
{
	private Transform m_star;
	private Transform m_coin;
	private UILabel m_goldTxt;
    private UIButton m_plusRewardBtn;
	/// <summary>
	/// m_goldNum is the number on the label, and m_nextGoldNum is the target that OnUpdate counts
	/// toward.
	/// </summary>
	private int m_goldNum;
	private int m_nextGoldNum;
	/// <summary>
	/// This flag makes sure the fly effects start only once for each showing; OnShow resets it.
	/// </summary>
	private bool m_isEffect = false;

	#region class-override

	public override void OnCreate()
	{
		base.OnCreate();
		
		m_goldTxt = GetChildComponent<UILabel>("GoldTxt");
		m_star = GetChildComponent<Transform>("Star");
		m_coin = GetChildComponent<Transform>("Coin");

		AddChildComponentMouseClick("CloseBtn", OnBackKey);
        m_plusRewardBtn = AddButtonClick("PlusRewardBtn", OnPlusRewardBtn);

		// Change dark side size.
		UISprite dark_side = GetChildComponent<UISprite>("DarkSide");
		// The backdrop is made two pixels larger than the app size so it fully covers the screen.
		dark_side.width = CastleApplication.Singleton.Width + 2;
		dark_side.height = CastleApplication.Singleton.Height + 2;
	}

	public override void OnShow()
	{
		base.OnShow();

		m_goldTxt.text = m_goldNum.ToString();
		HudManager.Instance.ShowRes();

		m_isEffect = false;

		// stop game music
        AudioController.StopMusic();

		// play win sound
		Util.PlaySound("38UIWin");

        // show comment
        bool can_show = false;
        // The loop sets the flag if any configured stage matches; duplicate entries make no
        // difference.
        for (int i = 0; i < CustomConfig.CommentStage.Length; i++)
        {
            if (GlobalVars.CurStageNum == CustomConfig.CommentStage[i])
            {
                can_show = true;
            }
        }
        // check if has go to comment
        if (DB.HasKey("UICommentHasGoToStore"))
        {
            can_show = false;
        }
        // show rate panel
        if (can_show)
        {
            UIWindowManager.Singleton.GetUIWindow<UICommentStar>().ShowWindow();
        }
        else
        {
            // process go to store comment
            if (DB.HasKey("UICommentGoToStore"))
            {
                DB.DeleteKey("UICommentGoToStore");

                if (GameEnviroment.Instance.EnableGA)
                    GA_Wrapper.AddDesignEvent("Comment:ShowGotoStore_Level" + GlobalVars.CurStageNum);

                UIMessageBoxConfirm.Show(Localization.Get("GoToCommentText"), () =>
                {
                    // go to store comment
                    AppStoreBinding.GotoComment(GameEnviroment.Instance.RateUrl);
                    DB.SetInt("UICommentHasGoToStore", 1);

                    if (GameEnviroment.Instance.EnableGA)
                        GA_Wrapper.AddDesignEvent("Comment:GotoStore_Level" + GlobalVars.CurStageNum);
                }, () =>
                {
                    if (GameEnviroment.Instance.EnableGA)
                        GA_Wrapper.AddDesignEvent("Comment:CancleGotoStore_Level" + GlobalVars.CurStageNum);
                }, Localization.Get("GoToCommentTitle"));
            }
            else
            {
                // The interstitial ad is tried only when neither the rating panel nor the store
                // prompt has been shown.
                ShowAds("success");
            }
        }

        // record how many tries the stage took
        int tryCount = DB.GetInt("StageTryTime");
        DB.DeleteKey("StageTryTime");
        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal && GameEnviroment.Instance.EnableGA)
        {
            GA_Wrapper.AddDesignEvent(string.Format("Stage{0}Win", GlobalVars.CurStageNum));
            GA_Wrapper.AddDesignEvent(string.Format("Stage{0}Win,TryTime:{1}", GlobalVars.CurStageNum, tryCount));
            GameStat.GALevelProgressEvent(GAProgressionStatus.Complete);
        }

        // FTUE setting
        if (GlobalVars.CurStageNum == 1)
        {
            GlobalVars.InvokeStarterStep(StarterStep.Stage1UseStep1);
            GlobalVars.InvokeStarterStep(StarterStep.Stage1UseStep2);
            GlobalVars.InvokeStarterStep(StarterStep.Stage1UseStep3);
            GlobalVars.InvokeStarterStep(StarterStep.Stage1Win);
        }

        // set plus reward button
        if (GlobalVars.Ads.CanPlayVideo())
        {
            m_plusRewardBtn.gameObject.SetActive(true);
        }
        else
        {
            m_plusRewardBtn.gameObject.SetActive(false);
        }
	}

    public override void OnUpdate()
    {
        base.OnUpdate();
        // The label rises by one coin per frame; doubling 50 to 100 takes 50 frames to show.
        if (m_nextGoldNum > m_goldNum)
        {
            m_goldNum++;
            m_goldTxt.text = m_goldNum.ToString();
        }
    }

	#endregion

	public static void ShowAds(string id)
	{
		GlobalVars.RefreshADInterval();//大于设置时间才显示广告				
		// HasPopAdsInGameMode is set only when the ad actually reports that it was shown.
		if (GlobalVars.Ads.ShowInsertAD(id))
		{
			GlobalVars.Ads.HasPopAdsInGameMode = true;
		}
	}

	public static void Show(int bombNum)
	{
        UIStageWin window = UIWindowManager.Singleton.GetUIWindow<UIStageWin>();
        // If the base were 20 and bombNum 3, the reward is 23, or 46 on a hard stage.
        int passCoin = CustomConfig.LevelPassBaseGold + bombNum;
        if (GlobalVars.CurStageData.IsHardStage)
        {
            passCoin *= 2;
        }
        // Both values start equal, so the label shows the full amount at once and counts only
        // after a doubling.
        window.m_goldNum = passCoin;
        window.m_nextGoldNum = passCoin;

        GameState.Instance.PopUpWindow(window);

        // Each call grants one heart, whether or not the player later closes the window.
        HeartManager.AddHeart(1);
	}

	public override void OnBackKey()
	{
		// Back and close are ignored while the rating panel or a message box sits on top.
		if (UIWindowManager.Singleton.IsVisible<UICommentStar>()) return;
		if (UIWindowManager.Singleton.IsVisible<UIMessageBox>()) return;

        // hide plus reward button
        m_plusRewardBtn.gameObject.SetActive(false);

		// if not effect now, play coin effect
		if (!m_isEffect)
		{
			m_isEffect = true;

			// Both callbacks share these flags, so whichever effect finishes second schedules
			// FlyEnd, and it runs once.
			bool starFlyEnded = false;
			bool coinFlyEnded = false;

			HudManager.Instance.PlayFlyEffect(HudFlyEffect.Star, m_star, 1, delegate {
			    starFlyEnded = true;
                if (coinFlyEnded)
                {
                    Timer.AddDelayFunc(1, FlyEnd);
                }
			});
            // The coin effect uses m_nextGoldNum, so it includes any video doubling done before
            // closing.
            HudManager.Instance.PlayFlyEffect(HudFlyEffect.Coin, m_coin, m_nextGoldNum, delegate {
			    coinFlyEnded = true;
                if (starFlyEnded)
                {
                    Timer.AddDelayFunc(1, FlyEnd);
                }
			});
		}
	}

    private void FlyEnd()
    {
		// Progress moves forward only when the newest unlocked stage is won; replaying an earlier
		// stage just returns to the map.
		if (GlobalVars.CurStageNum == LocalUser.Current.StageAvailableCount)
        {
            LocalUser.Current.FinishedStageCount++;
            DB.SetInt("FinishedStageCount", LocalUser.Current.FinishedStageCount);
            LocalUser.Current.StageAvailableCount++;
            DB.SetInt("StageAvailableCount", LocalUser.Current.StageAvailableCount);

            SingletonClass<AdjustManager>.Singleton.SetCount("pass_lv", LocalUser.Current.FinishedStageCount);
            if(LocalUser.Current.GetPayLevel() == PayLevel.Payer)
            {
                SingletonClass<AdjustManager>.Singleton.SetCount("pay_user_lv", LocalUser.Current.FinishedStageCount);
            }

            SingletonClass<UserData>.Singleton.UploadUserData();
        }

        GameState.Instance.BackToMap();
    }

    /// <summary>
    /// On the plus reward button.
    /// </summary>
    private void OnPlusRewardBtn()
    {
        if (GameEnviroment.Instance.EnableGA)
        {
            GA_Wrapper.AddDesignEvent("Ads:PlusRewardWatchVideo");
            GA_Wrapper.AddDesignEvent("Ads:PlusRewardWatchVideo:" + string.Format("{0:D3}", GlobalVars.CurStageNum));
        }

        GlobalVars.Ads.ShowVideo(() =>
        {
            // The doubled target is counted up on the label by OnUpdate.
            m_nextGoldNum *= 2;
            m_plusRewardBtn.gameObject.SetActive(false);
        });

        // These lines run as soon as the video is requested, not when it finishes; they stop the
        // music and mark it to resume later.
        AudioController.StopMusic();
        GlobalVars.UseMusic = false;
        CastleApplication.Singleton.resumePlayMusic = true;
    }
}
