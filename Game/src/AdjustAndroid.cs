/*
 * Forwards analytics calls to the Adjust Android SDK through Unity's Java bridge. The constructor
 * starts the SDK for the current activity, and each track call builds a Java event object and
 * passes it to the static trackEvent.
 */
using UnityEngine;

public class AdjustAndroid : AdjustManager.IAdjust
{
    private AndroidJavaClass _plugin;

    public AdjustAndroid()
    {
        _plugin = new AndroidJavaClass("com.adjust.sdk.Adjust");
        AndroidJavaClass javaUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = javaUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		// The config takes the current Unity activity, the app token from GameEnviroment and the
		// environment name "production".
		AndroidJavaObject adjustConfig = new AndroidJavaObject("com.adjust.sdk.AdjustConfig", currentActivity, GameEnviroment.Instance.AdjustId, "production");
		_plugin.CallStatic("onCreate", adjustConfig);
    }

    public void TrackEvent(string id)
    {
        UnityEngine.Debug.Log("adjust TrackEvent " + id);
        AndroidJavaObject adjustEvent = new AndroidJavaObject("com.adjust.sdk.AdjustEvent", id);
        _plugin.CallStatic("trackEvent", adjustEvent);
    }

    public void TrackRevenue(string id, float revenue, string currency)
    {
        UnityEngine.Debug.Log("adjust TrackRevenue " + revenue);
        AndroidJavaObject adjustEvent = new AndroidJavaObject("com.adjust.sdk.AdjustEvent", id);
        // The revenue is cast to double, so the Java call is made with a double argument.
        adjustEvent.Call("setRevenue", (double)revenue, currency);
        _plugin.CallStatic("trackEvent", adjustEvent);
    }

    public void OnPause()
    {
        _plugin.CallStatic("onPause");
    }

    public void OnResume()
    {
        _plugin.CallStatic("onResume");
    }
}
