/*
 * Shows the "out of moves / failed" popup and offers to continue the same round. Refresh reads the
 * fail reason from GameLogic and picks which item pack to sell. It then shows either a
 * free-continue label or the pack's coin price, along with the stage's collect targets and the
 * pack's item icons. OnPlayOn pays with an owned plus-step item or with coins, applies the items,
 * logs analytics, and resumes play. Each continue raises m_useItemTime, so later step-limit
 * failures offer bigger packs until Reset is called. Showing the popup blurs the game area and
 * opens UIFailedAnim; hiding it removes the blur.
 */
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;

public class UIGameEnd : UIWindow
{
    private UILabel m_useTxt;
    private UILabel m_plusStepCoinTxt;
    private UIFailedAnim m_failedAnim;

    private TGameFailReason m_failReason;
    /// <summary>
    /// Number of continues used this round; it picks the step-limit pack and only goes back to zero
    /// through Reset.
    /// </summary>
    private int m_useItemTime;

    /// <summary>
    /// These are triangular tables: board or hint row i has i+1 filled slots, so row 0 has one slot
    /// and row 3 has four; the other cells stay null.
    /// </summary>
    private Transform[] m_targetBoards = new Transform[4];
    private Transform[,] m_targetItems = new Transform[4, 4];
    private Transform[] m_itemHints = new Transform[4];
    private UISprite[,] m_itemIcons = new UISprite[4, 4];

    /// <summary>
    /// Also used as the index into CapsConfig.GameItemPacks.
    /// </summary>
    private PurchasedItemPack m_needToBuyItemPack = PurchasedItemPack.None;

    public UIGameEnd()
        : base("UIGameEnd")
    {
    }

    public override void OnCreate()
    {
        base.OnCreate();

        m_useTxt = GetChildComponent<UILabel>("UseTxt");
        m_plusStepCoinTxt = GetChildComponent<UILabel>("PlusStepCoinTxt");

        AddChildComponentMouseClick("PlayOnBtn", OnPlayOn);
        AddChildComponentMouseClick("GiveUpBtn", OnBackKey);

        Transform targetItems = GetChildComponent<Transform>("TargetItem");
        for (int i = 0; i < 4; i++)
        {
            m_targetBoards[i] = targetItems.GetChild(i);
            for (int j = 0; j < i + 1; j++)
            {
                // Slots are looked up by name, from "Item1" up to "Item{i+1}".
                m_targetItems[i, j] = m_targetBoards[i].FindChild("Item" + (j + 1));
            }
        }

        Transform itemHints = GetChildComponent<Transform>("ItemHint");
        for (int i = 0; i < 4; i++)
        {
            m_itemHints[i] = itemHints.GetChild(i);
            for (int j = 0; j < i + 1; j++)
            {
                m_itemIcons[i, j] = m_itemHints[i].FindChild<UISprite>("Icon" + (j + 1));
            }
        }

        m_failedAnim = UIWindowManager.Singleton.GetUIWindow<UIFailedAnim>();
    }

    public override void OnShow()
    {
        base.OnShow();

        // This blur is undone in OnHide.
        CameraEffectManager.Singleton.BlurGameArea(true, false, true);

        Refresh();

        m_failedAnim.ShowWindow();
    }

    public override void OnHide()
    {
        base.OnHide();
        CameraEffectManager.Singleton.BlurGameArea(false, false, false);
    }

    public void Refresh()
    {
        m_failReason = GameLogic.Singleton.GetFailReason();
        // Fail reasons not listed here leave m_needToBuyItemPack at the value from the previous
        // Refresh.
        switch (m_failReason)
        {
            case TGameFailReason.TimeBombIsBombed:
                m_needToBuyItemPack = PurchasedItemPack.ItemAfterGame_PlusBombTime;
                break;
            case TGameFailReason.StepLimitAndTimeBombIsBombed:
                m_needToBuyItemPack = PurchasedItemPack.ItemAfterGame_PlusBombTime;
                break;
            case TGameFailReason.StepLimit:
                // The pack enum's numeric value is the continue count, capped at 3. For example, 0
                // continues gives pack 0, 2 gives pack 2, and 5 gives pack 3.
                int id = m_useItemTime > 3 ? 3 : m_useItemTime;
                m_needToBuyItemPack = (PurchasedItemPack)id;
                break;
        }

        //玩家有5步道具时直接使用，否则显示金币
        if (m_needToBuyItemPack == PurchasedItemPack.None && GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemAfterGame_PlusStep) > 0)
        {
            // The free label only appears when no pack is required and at least one plus-step item
            // is owned.
            m_useTxt.gameObject.SetActive(true);
            m_plusStepCoinTxt.gameObject.SetActive(false);
        }
        else
        {
            m_useTxt.gameObject.SetActive(false);
            m_plusStepCoinTxt.gameObject.SetActive(true);

            // The price comes from the pack table entry at the enum's numeric value.
            GameItemPack itemPack = CapsConfig.GameItemPacks[(int)m_needToBuyItemPack];
            m_plusStepCoinTxt.text = itemPack.Coin.ToString();
        }

        RefreshTarget();
        RefreshItems();
    }

    private void RefreshTarget()
    {
        for (int i = 0; i < m_targetBoards.Length; i++)
        {
            m_targetBoards[i].gameObject.SetActive(false);
        }

        List<CollectData> targets = GlobalVars.CurStageData.CollectTargets;
        // The board is chosen by target count: 3 targets shows board 2. An empty list leaves every
        // board hidden. The layout covers up to 4 targets.
        int index = targets.Count - 1;
        if (index < 0)
        {
            return;
        }
        m_targetBoards[index].gameObject.SetActive(true);

        for (int i = 0; i < targets.Count; i++)
        {
            // Targets are matched by position: live progress comes from PlayingStageData and the
            // required amount from CurStageData.
            RefreshTargetItem(m_targetItems[index, i], GameLogic.Singleton.PlayingStageData.CollectTargets[i], targets[i]);
        }
    }

    private void RefreshItems()
    {
        GameItemPack itemPack = CapsConfig.GameItemPacks[(int)m_needToBuyItemPack];
        for (int i = 0; i < m_itemHints.Length; i++)
        {
            m_itemHints[i].gameObject.SetActive(false);
        }

        // A pack with n items shows hint row n-1, so packs are expected to hold between 1 and 4
        // items.
        int index = itemPack.items.Items.Count - 1;
        m_itemHints[index].gameObject.SetActive(true);
        for (int i = 0; i < itemPack.items.Items.Count; i++)
        {
            // Each icon's sprite name is the item id's enum name.
            m_itemIcons[index, i].spriteName = itemPack.items.Items[i].ItemId.ToString();
        }
    }

    /// <summary>
    /// Fills one target slot: the icon from the required color, the current and required counts,
    /// and the current count drawn red while it is still below the requirement.
    /// </summary>
    public static void RefreshTargetItem(Transform trans, CollectData curCollect, CollectData needCollect)
    {
        UISprite icon = trans.FindChild<UISprite>("Icon");
        UILabel numCurrent = trans.FindChild<UILabel>("Num/NumCurrent");
        UILabel numTarget = trans.FindChild<UILabel>("Num/NumTarget");
        icon.spriteName = GameUtil.GetCollectIconSpriteName(needCollect.BlockColor);

        numCurrent.text = curCollect.CollectCount.ToString();
        numTarget.text = needCollect.CollectCount.ToString();

        if (curCollect.CollectCount < needCollect.CollectCount)
        {
            numCurrent.gradientTop = Color.red;
            numCurrent.gradientBottom = Color.red;
        }
        else
        {
            // Once the requirement is met or exceeded, the current count switches back to a brown
            // gradient.
            numCurrent.gradientTop = NGUIMath.HexToColor(0x9a4b23ff);
            numCurrent.gradientBottom = NGUIMath.HexToColor(0x6a3012ff);
        }
    }

    /// <summary>
    /// Raises the continue count so the next step-limit failure offers the next pack. It then
    /// closes the failure animation, clears the fail reason, lets GameLogic process its nest step,
    /// and closes the popup.
    /// </summary>
    private void ResumeGameAfterContinue()
    {
        m_useItemTime++;
        m_failedAnim.HideWindow(true);
        GameLogic.Singleton.SetGameFailReason(TGameFailReason.None);
        GameLogic.Singleton.ProcessNest();
        GameState.Instance.ClosePopUpWindow(true, false);
    }

    public override void OnBackKey()
    {
        base.OnBackKey();
       
        // Giving up, whether by the back key or the give-up button, leads to the retry screen.
        UIStageInfo.ShowRetry();
    }

    //玩家使用金币或者道具时增加5步
    private void OnPlayOn()
    {
        // Because && short-circuits, UseItem is only called when no pack is required. If the
        // player owns no plus-step item, UseItem returns false and flow falls through to the coin
        // path with the None pack.
        if (m_needToBuyItemPack == PurchasedItemPack.None && GameUserItemManager.Instance.UseItem(PurchasedItem.ItemAfterGame_PlusStep, 1))
        {
            GameLogic.Singleton.AddStep(5);
            ResumeGameAfterContinue();
        }
        else
        {
            GameItemPack itemPack = CapsConfig.GameItemPacks[(int)m_needToBuyItemPack];
            // Items are applied only if the coin charge succeeds. Each step item adds 5, 10 or 20
            // moves.
            if (PaymentManager.GetInstance().ConsumeCoins(itemPack.Coin))
            {
                for (int i = 0; i < itemPack.items.Items.Count; i++)
                {
                    PurchasedItem itemId = itemPack.items.Items[i].ItemId;
                    switch (itemId)
                    {
                        case PurchasedItem.ItemAfterGame_PlusStep:
                            GameLogic.Singleton.AddStep(5);
                            break;
                        case PurchasedItem.ItemAfterGame_PlusStep10:
                            GameLogic.Singleton.AddStep(10);
                            break;
                        case PurchasedItem.ItemAfterGame_PlusStep20:
                            GameLogic.Singleton.AddStep(20);
                            break;
                        case PurchasedItem.ItemAfterGame_PlusBombTime:
                            break;
                        case PurchasedItem.ItemPreGame_AddBomb:
                            // Pre-game items are first marked as selected and then applied in the
                            // running game through PreGameItem.
                            SingletonClass<PreGameItem>.Singleton.SetUse(itemId);
                            SingletonClass<PreGameItem>.Singleton.UseGameEndItem();
                            break;
                        case PurchasedItem.ItemPreGame_AddEatColor:
                            SingletonClass<PreGameItem>.Singleton.SetUse(itemId);
                            SingletonClass<PreGameItem>.Singleton.UseGameEndItem();
                            break;
                    }
                    // Every item in the pack is recorded in the stage statistics, whatever its
                    // type.
                    LocalUser.Current.GameStatistics.GetStageStatistics().UserItem(itemId);
                }

                //统计关卡、道具的购买量
                if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal)
                {
                    // For example, stage 12 gives the key "12Stage". Two design events track
                    // purchases by pack and by stage, and a resource sink event records the coins
                    // spent.
                    string curStage = string.Format("{0}Stage", GlobalVars.CurStageNum);
                    GA_Wrapper.AddDesignEvent("BuyItemByItem:" + m_needToBuyItemPack.ToString(), (float)itemPack.Coin);
                    GA_Wrapper.AddDesignEvent("BuyItemByStage:" + curStage, (float)itemPack.Coin);
                    GA_Wrapper.AddResourceEvent(GAResourceFlowType.Sink, "Coins", (float)itemPack.Coin, "InGame", m_needToBuyItemPack.ToString());
                }
                ResumeGameAfterContinue();
			}
			else
			{
                // Without enough coins the store opens with this window's name as its source; the
                // popup stays open and no moves are added.
                UIStore.Show("UIGameEnd");
			}
		}
	}

    /// <summary>
    /// 每一局重玩时请先reset
    /// </summary>
    public void Reset()
    {
        // Zeroing the count makes the next step-limit failure offer the first pack again.
        m_useItemTime = 0;
    }
}
