/*
 * Static setup helpers that fill two managers with fixed tables. InitPetScoreColor registers four
 * block-color to pet mappings with PetManager's singleton, and InitPayment registers six coin
 * packs with PaymentManager. Neither method checks for earlier registrations, so what a repeated
 * call does depends on those managers.
 */
using UnityEngine;

public class Initor{

	public static void InitPetScoreColor() {
		PetManager.Singleton.AddPetScoreColorMapping(TBlockColor.Block1, PetEnum.Pet_Anole1);
		PetManager.Singleton.AddPetScoreColorMapping(TBlockColor.Block2, PetEnum.Pet_Anole2);
		PetManager.Singleton.AddPetScoreColorMapping(TBlockColor.Block6, PetEnum.Pet_Anole3);
		PetManager.Singleton.AddPetScoreColorMapping(TBlockColor.Block4, PetEnum.Pet_Anole4);
	}

    public static void InitPayment()
    {
        // Each entry passes an index from 0 to 5, a display text, an identifier string, a price
        // text with the same price as a float, the coin count named in the text, and
        // PurchaseMethod.None.
        PaymentManager.GetInstance().AddPaymentItem(0, "1000 gold coins", "g7_cpba1711010.coins1000.99", "$0.99", 0.99f, 1000, PurchaseMethod.None);
        PaymentManager.GetInstance().AddPaymentItem(1, "5500 gold coins", "g7_cpba1711010.coins5500.499", "$4.99", 4.99f, 5500, PurchaseMethod.None);
        PaymentManager.GetInstance().AddPaymentItem(2, "22000 gold coins", "g7_cpba1711010.coins22000.999", "$9.99", 9.99f, 22000, PurchaseMethod.None);
        PaymentManager.GetInstance().AddPaymentItem(3, "45000 gold coins", "g7_cpba1711010.coins45000.1999", "$19.99", 19.99f, 45000, PurchaseMethod.None);
        PaymentManager.GetInstance().AddPaymentItem(4, "115000 gold coins", "g7_cpba1711010.coins115000.4999", "$49.99", 49.99f, 115000, PurchaseMethod.None);
        PaymentManager.GetInstance().AddPaymentItem(5, "250000 gold coins", "g7_cpba1711010.coins250000.9999", "$99.99", 99.99f, 250000, PurchaseMethod.None);
    }

    public static void CheckMapInit()
    {
    }
}
