/*
 * Offers a pack of one in-game item for coins. Show stores the item and the store cart type on the
 * shared window and pops it up as either a main or a sub window. OnShow looks up the price in
 * CapsConfig.GameItems by the item's enum value and picks the text and icon by that value and by
 * the enum name. Buying spends the coins and adds buyNum items to both item stores; it also
 * refreshes the game head, records analytics and counts, and closes the popup. Without enough
 * coins it opens the store instead. Closing tells the stage info window which pre-game slot the
 * item fills, if any, and clears the stored item.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIGetItem : UIWindow
{
    /// <summary>
    /// Every purchase grants this many items, and the same number is shown in ItemNum.
    /// </summary>
    private const Int32 buyNum = 3;

    private UILabel m_itemNum;
    private UILabel m_itemDesc;
    private UILabel m_itemName;
    private UILabel m_itemPrice;
    private UISprite m_itemIcon;
    private String m_purchaseCartType;
    private PurchasedItem buyItem;

    public override void OnCreate()
    {
        base.OnCreate();

        m_itemNum = this.GetChildComponent<UILabel>("ItemNum");
        m_itemDesc = this.GetChildComponent<UILabel>("ItemDesc");
        m_itemName = this.GetChildComponent<UILabel>("ItemName");
        m_itemPrice = this.GetChildComponent<UILabel>("ItemPrice");
        m_itemIcon = this.GetChildComponent<UISprite>("ItemIcon");

        AddChildComponentMouseClick("BuyBtn", OnBuyBtn);
        AddChildComponentMouseClick("CloseBtn", OnClose);
    }

    public static void Show(PurchasedItem buyItem, String purchaseCartType, Boolean isSub)
    {
        UIGetItem window = SingletonClass<UIWindowManager>.Singleton.GetUIWindow<UIGetItem>();

        window.buyItem = buyItem;
        window.m_purchaseCartType = purchaseCartType;

        if (isSub)
        {
            CastleApplication.Singleton.mCurGameState.PopUpSubWindow(window);
        }
        else
        {
            CastleApplication.Singleton.mCurGameState.PopUpWindow(window);
        }
    }

    public override void OnShow()
    {
        base.OnShow();

        // Both blurs are turned back off in OnHide.
        MapGlobal.Blur(true);
        CameraEffectManager.Singleton.BlurGameArea(true, false, true);

        // For example, an item whose enum value is 5 shows GameItems[5].Price and the text keys
        // ItemDesc5 and ItemName5. Its icon sprite is named after the enum member.
        m_itemPrice.text = CapsConfig.GameItems[(Int32)buyItem].Price.ToString();
        m_itemNum.text = UIGetItem.buyNum.ToString();
        m_itemDesc.text = Localization.Get("ItemDesc" + ((Int32)buyItem));
        m_itemName.text = Localization.Get("ItemName" + ((Int32)buyItem));

        m_itemIcon.spriteName = buyItem.ToString();
    }

    public override void OnHide()
    {
        base.OnHide();
        MapGlobal.Blur(false);
        CameraEffectManager.Singleton.BlurGameArea(false, false, false);
    }

    public override void OnBackKey()
    {
        base.OnBackKey();

        // The back key clears the item without the pre-game slot call that OnClose makes.
        this.buyItem = PurchasedItem.None;
    }

    private void OnClose()
    {
        CastleApplication.Singleton.mCurGameState.ClosePopUpWindow(isPlayBlurAnim: true);

        // Stays -1 when the item is not in PreGameItem.Items, and then the stage info window is
        // left alone.
        Int32 index = -1;

        for (int i = 0; i < SingletonClass<PreGameItem>.Singleton.Items.Length; ++i)
        {
            if (this.buyItem == SingletonClass<PreGameItem>.Singleton.Items[i])
            {
                index = i;
                break;
            }
        }

        if (index >= 0)
        {
            UIStageInfo info = UIWindowManager.Singleton.GetUIWindow<UIStageInfo>();
            info.OnPreGameItemClick(index);
        }

        // Cleared only after the search, because the search needs the item.
        this.buyItem = PurchasedItem.None;
    }

    private void OnBuyBtn()
    {
        // Copied because OnClose resets buyItem to None, and the counting after OnClose still
        // needs the bought item.
        PurchasedItem stat_itemBought = this.buyItem;
        Int32 itemPrice = CapsConfig.GameItems[(Int32)this.buyItem].Price;

        // If ConsumeCoins returns true, the item is granted; if it returns false, the store opens
        // with the saved cart type.
        if (PaymentManager.GetInstance().ConsumeCoins(itemPrice))
        {
            Util.PlaySound("Purchase");

            if (GameEnviroment.Instance.EnableGA)
            {
                // add design event
                String stageName = String.Format("{0}Stage", GlobalVars.CurStageNum);
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Item:GameBuy" + stat_itemBought.ToString(), itemPrice);
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("BuyItemByItem:" + stat_itemBought.ToString(), itemPrice);
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("BuyItemByStage:" + stageName, itemPrice);
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(
                    GameAnalyticsSDK.GAResourceFlowType.Sink,
                    "Coins",
                    itemPrice,
                    "InGame",
                    stat_itemBought.ToString());
                // The item's enum name, with underscores removed, serves as the resource currency
                // name.
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(
                    GameAnalyticsSDK.GAResourceFlowType.Source,
                    stat_itemBought.ToString().Replace("_", String.Empty),
                    1,
                    "Purchase",
                    "GamePurchase");
            }

            // The same count goes to both GameUserItemManager and UserData.
            GameUserItemManager.Instance.AddItem(this.buyItem, UIGetItem.buyNum);

            SingletonClass<UserData>.Instance.AddItem(this.buyItem, UIGetItem.buyNum);

            // The head's item count is refreshed only if that window is currently visible.
            if (SingletonClass<UIWindowManager>.Singleton.IsVisible<UIGameHead>())
                SingletonClass<UIWindowManager>.Singleton.GetUIWindow<UIGameHead>().RefreshItemNum();

            this.OnClose();

            // Only these three pre-game items send a purchase count; other items send none.
            if (stat_itemBought == PurchasedItem.ItemPreGame_AddBomb)
                SingletonClass<AdjustManager>.Singleton.AddCount("buy_bomb");
            else if (stat_itemBought == PurchasedItem.ItemPreGame_AddEatColor)
                SingletonClass<AdjustManager>.Singleton.AddCount("buy_ball");
            else if (stat_itemBought == PurchasedItem.ItemPreGame_ExtraScore)
                SingletonClass<AdjustManager>.Singleton.AddCount("buy_bombball");
        }
        else
        {
            UIStore.Show(m_purchaseCartType);
        }
    }
}
