/*
 * Describes a gift bag and decides whether it can be offered. It must be open, under its purchase
 * limit according to the local user's per-id counts, and backed by a payment item with at least
 * one sub-item.
 */
using UnityEngine;



public class GiftBag
{
	public int Id;
	public float PayPrice;
	public string Name;
    public int type;
	public int BuyCount;
	public string ImgBg;
	public int Order;
	public int PayType;
	public float Price;
	public GameRewards Rewards;
	public int PayIndex;
    public bool IsOpen;
    public float[] Discount;
    public bool ShowInStore { get; set; }

    /// <summary>
    /// An Id outside the user's HasBuyGiftBags array counts as never bought and returns 0.
    /// </summary>
    public int GetHasBuyCount() {
        if (Id < 0 || Id >= LocalUser.Current.HasBuyGiftBags.Length)
        {
            return 0;
        }
        else {
            return LocalUser.Current.HasBuyGiftBags[Id];
        }
    }

    public bool IsAvailable()
    {
        if (this.IsOpen) {
            // BuyCount −1 means no limit; otherwise, for example, BuyCount 3 with 3 already bought
            // makes the bag unavailable.
            if (this.BuyCount == -1 || this.GetHasBuyCount() < this.BuyCount) {
                PaymentManager.PaymentItem paymentInfo = PaymentManager.GetInstance().GetPaymentItemByIndex(this.PayIndex);
                if (paymentInfo!= null && paymentInfo.SubItems.Count > 0) { 
                   return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Searches CapsConfig.GiftBags in order; the first bag with a matching Id decides, and an
    /// unknown id gives false.
    /// </summary>
    public static bool IsGiftBagAvailable(int id)
    {
        for (int i = 0; i < CapsConfig.GiftBags.Count; i++)
        {
            GiftBag gift = CapsConfig.GiftBags[i];
            if (gift.Id == id)
            {
                return gift.IsAvailable();
            }
        }
        return false;
    }


}
