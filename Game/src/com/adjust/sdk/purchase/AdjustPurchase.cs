// Stand-in for the Adjust purchase SDK's AdjustPurchase: the verification server is not rebuilt,
// so every purchase comes back "not verified".
using System;
using Newtonsoft.Json.Linq;

namespace com.adjust.sdk.purchase
{
    public static class AdjustPurchase
    {
        public static void VerifyPurchaseAndroid(string itemSku, string itemToken, string developerPayload, Action<ADJPVerificationInfo> verificationInfoCallback, string sceneName = "AdjustPurchase")
        {
            // The answer comes as the SDK's JSON, read back by ADJPVerificationInfo.
            JObject answer = new JObject
            {
                [ADJPUtils.KeyMessage] = "Verification server not available",
                [ADJPUtils.KeyStatusCode] = "0",
                [ADJPUtils.KeyVerificationState] = ADJPVerificationState.ADJPVerificationStateNotVerified.ToString()
            };
            verificationInfoCallback(new ADJPVerificationInfo(answer.ToString()));
        }
    }
}
