using System;

/// <summary>
/// Hooks for the store's purchase verification (sku, token, payload); AdjustInit sets them.
/// </summary>
public static class IAPManager
{
    public static Action<string, string, string> verifySuccess;
    public static Action verifyFailed;
}
