// Stand-in for the Adjust purchase SDK's ADJPConfig: the settings passed to IAdjustPurchase.Init.
namespace com.adjust.sdk.purchase
{
    public class ADJPConfig
    {
    }
}
