// Stand-in for the store billing (Unity IAP and the platform store): every purchase comes back unpaid unless a test says it is paid; a paid one hands back its receipt's purchase token and developer payload.
using System;
using UnityEngine;

namespace StandIn.Billing
{
    public static class StoreBilling
    {
        // Test hook: while true, purchases come back paid.
        public static bool TestPaid;

        // onResult(paid, token, payload); an unpaid purchase has no receipt.
        public static void Purchase(string productId, Action<bool, string, string> onResult)
        {
            Debug.Log("Billing: " + productId + (TestPaid ? " paid" : " unpaid"));
            if (TestPaid)
            {
                onResult(true, Guid.NewGuid().ToString("N"), "");
            }
            else
            {
                onResult(false, null, null);
            }
        }
    }
}
