/*
 * Shows the out-of-hearts popup, which offers a full heart refill for the coin price of game item
 * 10 and, while hearts are below the maximum, counts down to the next heart. OnShow blurs the game
 * area and the map and resets the popup to the purchase board. OnUpdate calls Refresh every frame
 * to drive the countdown, and OnHide undoes both blurs. A successful purchase either swaps to the
 * full-hearts board or closes the popup, depending on the static gotoGame flag. If the coin
 * payment fails, the player is sent to the store instead.
 */
using UnityEngine;

public class UINoMoreHearts : UIWindow
{
    /// <summary>
    /// Set by whoever opens this window. When true, the popup stays open on the full-hearts board
    /// after a purchase; when false, the purchase closes it.
    /// </summary>
    public static bool gotoGame = false;

    Transform m_noMoreHeartBoard;
    Transform m_heartFullBoard;
    UILabel m_heartTime;
    UILabel m_coinNum;

    public UINoMoreHearts()
    { 
    
    }

    #region UI-LifeTime

    public override void OnCreate()
    {
        base.OnCreate();
        m_noMoreHeartBoard = GetChildComponent<Transform>("NoMoreHeartBoard");
        m_heartFullBoard = GetChildComponent<Transform>("HeartFullBoard");
        m_heartTime = GetChildComponent<UILabel>("HeartTime");
        m_coinNum = GetChildComponent<UILabel>("CoinNum");

        this.AddChildComponentMouseClick("FullHeartBtn", OnFullHeartBtn);
        this.AddChildComponentMouseClick("PlayBtn", OnPlayBtn);
        this.AddChildComponentMouseClick("CloseBtn", delegate()
            {
                CastleApplication.Singleton.mCurGameState.ClosePopUpWindow();
            }
        );
    }
    
    public override void OnShow()
    {
        base.OnShow();

        CameraEffectManager.Singleton.BlurGameArea(true, false, true);
        MapGlobal.Blur(true);

        // The price shown here is the same item-10 price that OnFullHeartBtn charges.
        m_coinNum.text = CapsConfig.GameItems[10].Price.ToString();
        // Each show starts on the purchase board, because an earlier purchase with gotoGame set
        // may have left the full-hearts board active.
        m_noMoreHeartBoard.gameObject.SetActive(true);
        m_heartFullBoard.gameObject.SetActive(false);
    }

    public override void OnHide()
    {
        base.OnHide();

        MapGlobal.Blur(false);
        CameraEffectManager.Singleton.BlurGameArea(false, false, false);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        Refresh();
    }

    private void Refresh()
    {
        if (HeartManager.HeartCount < HeartManager.MaxHeartCount)
        {
            // Refresh runs every frame from OnUpdate, so activeSelf is checked first to avoid
            // calling SetActive on every frame.
            if (m_heartTime.gameObject.activeSelf == false)
            {
                m_heartTime.gameObject.SetActive(true);
            }
            int recoveryInterval = CapsConfig.Instance.GetHeartInterval;
            // The next heart arrives one configured interval after the last recovery time. For
            // example, an interval of 1800 s with the last recovery 1200 s ago leaves 600 s, which
            // is formatted as minutes and seconds.
            System.TimeSpan timeLeft = HeartManager.GetHeartTime.AddSeconds(recoveryInterval) - GlobalVars.TimeUtcNow;
            m_heartTime.text = Localization.Get("UINoMoreHeartsHint2") + " " + Util.GetTimeStrMS((int)timeLeft.TotalSeconds); //增加一颗心
        }
        else
        {
            if (m_heartTime.gameObject.activeSelf == true)
            {
                m_heartTime.gameObject.SetActive(false);
            }
        }
    }

    #endregion

    #region ButtonFunctions

    void OnFullHeartBtn()
    {
        // The value read here is the coin price of item 10, not a number of hearts.
        int hearts = CapsConfig.GameItems[10].Price;

        if (PaymentManager.GetInstance().ConsumeCoins(hearts))
        {
            // 购买成功
            int bought = HeartManager.MaxHeartCount - HeartManager.HeartCount;
            // bought is taken before this call so that the analytics event reports the hearts
            // actually added. For example, with a maximum of 5 and 2 held, it reports 3.
            HeartManager.AddHeart(HeartManager.MaxHeartCount);
            HudManager.Instance.RefreshHeart(false);
            HudManager.Instance.RefreshMenu();

            if (gotoGame)
            {
                m_noMoreHeartBoard.gameObject.SetActive(false);
                m_heartFullBoard.gameObject.SetActive(true);
                Util.PlaySound("Button");
            }
            else
            {
                CastleApplication.Singleton.mCurGameState.ClosePopUpWindow();
            }

            // The refill is reported as an analytics resource source only when analytics is
            // enabled.
            if (GameEnviroment.Instance.EnableGA)
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Heart", bought, "UseItem", "Add5Heart");
        }
        else
        { 
            // 金币不足
            UIStore.Show("UINoMoreHeart");
        }
    }

    void OnPlayBtn()
    {
        CastleApplication.Singleton.mCurGameState.ClosePopUpWindow();
    }

    #endregion
}
