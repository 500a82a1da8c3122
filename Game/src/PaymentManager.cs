using System;
using System.Collections.Generic;
using StandIn.Billing;

/// <summary>
/// The coin balance (LocalUser.Current.Coins, saved as DB "Coins", each change also reported to
/// UserData's pending delta) and the coin products that Initor.InitPayment registers.
/// </summary>
public class PaymentManager
{
    public class PaymentSubItem
    {
        public string ProductId;
        public string PriceStr;
        public float Price;
        public int GiveCoins;
        public PurchaseMethod Method;
    }

    public class PaymentItem
    {
        public int PayIndex;
        public List<PaymentSubItem> SubItems = new List<PaymentSubItem>();

        // Sub-items keep the order they were registered in; the first one is the default offer.
        public PaymentSubItem GetMinOrderSubItem()
        {
            return SubItems[0];
        }
    }

    private const string COINS_KEY = "Coins";
    private const string PURCHASE_KEY = "PurchaseInTotal";

    private static PaymentManager m_instance;
    private Dictionary<int, PaymentItem> m_items = new Dictionary<int, PaymentItem>();

    private PaymentManager()
    {
        ReloadCoins();
    }

    public static PaymentManager GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new PaymentManager();
        }
        return m_instance;
    }

    /// <summary>
    /// Money spent in the store so far, kept in cents so it survives a restart.
    /// </summary>
    public static float PurchaseInTotal
    {
        get { return DB.GetInt(PURCHASE_KEY) / 100f; }
        private set { DB.SetInt(PURCHASE_KEY, (int)Math.Round(value * 100)); }
    }

    /// <summary>
    /// Where the store was opened from.
    /// </summary>
    public string CartType { get; set; }

    public void ReloadCoins()
    {
        LocalUser.Current.Coins = DB.GetInt(COINS_KEY);
    }

    public bool ConsumeCoins(int count)
    {
        if (LocalUser.Current.Coins < count)
        {
            return false;
        }
        LocalUser.Current.Coins -= count;
        DB.SetInt(COINS_KEY, LocalUser.Current.Coins);
        UserData.Singleton.ConsumeCoins(count);
        return true;
    }

    /// <summary>
    /// Callers that pass no flag refresh the HUD themselves.
    /// </summary>
    public void AddCoins(int count, bool refreshHud = false)
    {
        LocalUser.Current.Coins += count;
        DB.SetInt(COINS_KEY, LocalUser.Current.Coins);
        UserData.Singleton.AddCoins(count);
        if (refreshHud)
        {
            HudManager.Instance.RefreshMenu();
        }
    }

    public PaymentItem GetPaymentItemByIndex(int index)
    {
        PaymentItem item;
        m_items.TryGetValue(index, out item);
        return item;
    }

    public void AddPaymentItem(int index, string title, string productId, string priceStr, float price, int coins, PurchaseMethod method)
    {
        PaymentItem item = GetPaymentItemByIndex(index);
        if (item == null)
        {
            item = new PaymentItem { PayIndex = index };
            m_items[index] = item;
        }
        item.SubItems.Add(new PaymentSubItem { ProductId = productId, PriceStr = priceStr, Price = price, GiveCoins = coins, Method = method });
    }

    /// <summary>
    /// Coins are credited and onSuccess runs only when the store answers paid; the store's receipt
    /// goes to verification through IAPManager (one without a purchase token fails it).
    /// </summary>
    public void BuyCoins(PayIndex index, PurchaseMethod method, Action onSuccess)
    {
        PaymentSubItem subItem = GetPaymentItemByIndex((int)index).SubItems.Find(s => s.Method == method);
        StoreBilling.Purchase(subItem.ProductId, (paid, token, payload) =>
        {
            if (!paid)
            {
                return;
            }
            if (string.IsNullOrEmpty(token))
            {
                IAPManager.verifyFailed();
            }
            else
            {
                IAPManager.verifySuccess(subItem.ProductId, token, payload);
            }
            PurchaseInTotal += subItem.Price;
            AddCoins(subItem.GiveCoins);
            onSuccess();
        });
    }

    public void OnBuyCoinPackageSuccess()
    {
        Util.PlaySound("Purchase");
        HudManager.Instance.RefreshMenu();
    }
}
