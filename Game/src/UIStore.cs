/*
 * Runs the coin store popup. OnCreate clones a template cell for each coin pay index that has
 * sub-items and places the cells in a three-column grid. A cell's buy button starts a purchase,
 * and its success callback records analytics, uploads user data and re-enables resume ads after 5
 * seconds. OnShow and OnHide switch the blur and the watch-time measurement on and off as a pair.
 * Show sets the purchase cart type before popping the window.
 */
using UnityEngine;

public class UIStore : UIWindow
{
    private Transform m_coinItem;

    public enum StoreTab
    {
        GIFT,
        ITEM,
        COIN,
        NONE
    }

    public override void OnCreate()
    {
        base.OnCreate();

        m_coinItem = GetChildComponent<Transform>("CoinItem");

        AddChildComponentMouseClick("CloseBtn", OnBackKey);

        int index = 0;

        // The enum range is inclusive; entries that are null or have no sub-items are skipped
        // without moving the index, so the grid has no gaps.
        for (PayIndex i = PayIndex.Pay_Coin099; i <= PayIndex.Pay_Coin999; i++)
        {
            PaymentManager.PaymentItem item = PaymentManager.GetInstance().GetPaymentItemByIndex((int)i);
            if (item != null && item.SubItems.Count > 0)
            {
                GameObject cell = MapUtil.CopyObject(m_coinItem.gameObject, m_coinItem.parent);

                RefreshStoreItem(cell.transform, item);

                int width = 205;
                int height = 190;
                float posx = m_coinItem.localPosition.x;
                float posy = m_coinItem.localPosition.y;
                // Index 4 gives column 1 and row 1, which places the cell 205 right of and 190
                // below the template.
                cell.transform.localPosition = new Vector3(posx + (index % 3) * width, posy - (index / 3) * height, 0);

                index++;
            }
        }

        // The template is hidden only after cloning, so it remains the source for the cells but is
        // never shown.
        m_coinItem.gameObject.SetActive(false);
    }

    public override void OnBackKey()
    {
        // This turns resume ads back on in case a purchase turned them off and its success
        // callback has not yet done so.
        GlobalVars.Ads.SetResumeAdOff(false);

        CastleApplication.Singleton.mCurGameState.ClosePopUpWindow(true);
    }

    public override void OnShow()
    {
        base.OnShow();

        // The map blur and game-area blur are undone together in OnHide.
        MapGlobal.Blur(true);
        // blur game area.
        CameraEffectManager.Singleton.BlurGameArea(true, false, true);

        SingletonClass<AdjustManager>.Singleton.AddCount("open_shop");//用户打开过商店页面
        // The watch_time measurement started here is ended in OnHide.
        SingletonClass<AdjustManager>.Singleton.TimeStart("watch_time");
    }

    public override void OnHide()
    {
        base.OnHide();

        MapGlobal.Blur(false);
        CameraEffectManager.Singleton.BlurGameArea(false);

        SingletonClass<AdjustManager>.Singleton.TimeEnd("watch_time");
    }

    public static void Show(string purchaseCartType)
    {
        PaymentManager.GetInstance().CartType = purchaseCartType;

        UIStore window = UIWindowManager.Singleton.GetUIWindow<UIStore>();

        window.SetTab(StoreTab.COIN);

        CastleApplication.Singleton.mCurGameState.PopUpSubWindow(window);
    }

    private void RefreshStoreItem(Transform trans, PaymentManager.PaymentItem item)
    {
        UILabel coinnum = trans.FindChild<UILabel>("CoinNum");
        Transform buybtn = trans.FindChild("BuyBtn");
        UILabel price = buybtn.FindChild<UILabel>("Price");
        UISprite image = trans.FindChild<UISprite>("Pic");

        // The amount label, the price and the coin count passed to the purchase all come from this
        // one sub-item.
        PaymentManager.PaymentSubItem subitem = item.GetMinOrderSubItem();

        coinnum.text = subitem.GiveCoins.ToString();
        price.text = subitem.PriceStr;
        // PayIndex 0 maps to the sprite "BankGlod-1".
        image.spriteName = "BankGlod-" + (item.PayIndex + 1);
        image.MakePixelPerfect();


        UIToolkits.AddChildComponentMouseClick(buybtn.gameObject, () =>
        {
            ProcessBuyCoin(item, subitem.GiveCoins);
        });
    }

    private void ProcessBuyCoin(PaymentManager.PaymentItem item, int coin)
    {
        // Resume ads stay off until 5 seconds after a successful purchase, or until the store is
        // closed.
        GlobalVars.Ads.SetResumeAdOff(true);

        PaymentManager.GetInstance().BuyCoins((PayIndex)item.PayIndex, PurchaseMethod.None, () =>
        {
            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins",
                    coin, "Purchase", "Purchase");
            }

            PaymentManager.GetInstance().OnBuyCoinPackageSuccess();

            SingletonClass<AdjustManager>.Singleton.AddCount("pay_user");
            SingletonClass<AdjustManager>.Singleton.SetCount("coins_times", coin);
            SingletonClass<AdjustManager>.Singleton.SetCountDaily("coins_user", coin);
            SingletonClass<AdjustManager>.Singleton.SetCount("purchase", coin);

            Timer.AddDelayFunc(5f, () =>
            {
                GlobalVars.Ads.SetResumeAdOff(false);
            });

            SingletonClass<UserData>.Singleton.UploadUserData();
            // Any successful coin purchase also sets the remove-ads flag.
            GlobalVars.Ads.HasBuyRemoveAds = true;
        });
    }

    /// <summary>
    /// The body is empty, so the tab passed from Show has no effect.
    /// </summary>
    public void SetTab(StoreTab tabindex = StoreTab.COIN)
    {
    }
}
