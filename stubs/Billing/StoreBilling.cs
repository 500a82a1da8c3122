// Stand-in for the store billing (Unity IAP and the platform store): every purchase comes back unpaid unless a test says it is paid.
using System;
using UnityEngine;

namespace StandIn.Billing
{
    public static class StoreBilling
    {
        // Test hook: while true, purchases come back paid.
        public static bool TestPaid;

        public static void Purchase(string productId, Action<bool> onResult)
        {
            Debug.Log("Billing: " + productId + (TestPaid ? " paid" : " unpaid"));
            onResult(TestPaid);
        }
    }
}
