/*
 * Declares the enums and the interface for purchase verification through the Adjust purchase SDK:
 * JSON tags, log levels, environments, verification outcomes, and an interface with an init call
 * and a verify call for each platform.
 */
using UnityEngine;
using System;
using com.adjust.sdk.purchase;

namespace com.adjust.sdk.purchase
{
    public enum JSONBinaryTag
    {
        Array = 1,
        Class = 2,
        Value = 3,
        IntValue = 4,
        DoubleValue = 5,
        BoolValue = 6,
        FloatValue = 7,
    }

    public enum ADJPLogLevel
    {
        /// <summary>
        /// Verbose is 1 and the later levels count up implicitly, so Assert is 6.
        /// </summary>
        Verbose = 1,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
    }

    public enum ADJPEnvironment
    {
        Sandbox = 0,
        Production = 1,
    }

    public enum ADJPVerificationState
    {
        ADJPVerificationStatePassed = 0,
        ADJPVerificationStateFailed,
        ADJPVerificationStateUnknown,
        ADJPVerificationStateNotVerified
    }

    public interface IAdjustPurchase
    {
        void Init(ADJPConfig config);
        void VerifyPurchaseiOS(string receipt, string transactionId, string productId, string sceneName = "AdjustPurchase");
        /// <summary>
        /// Android verification reports back through the callback with an ADJPVerificationInfo,
        /// while the iOS call has no callback parameter.
        /// </summary>
        void VerifyPurchaseAndroid(string itemSku, string itemToken, string developerPayload, Action<ADJPVerificationInfo> verificationInfoCallback);
    }
}
