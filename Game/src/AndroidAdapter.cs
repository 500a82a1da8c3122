/*
 * Implements the game's ad interface on Android by calling two Java classes. A bridge instance
 * handles banner, native-ad and exit calls. The static SDKAgent class handles availability checks,
 * interstitials, gift ads, videos and level reports. The remove-ads flag blocks showing banners,
 * native ads and interstitials, but not gift ads or videos.
 */
using System;
using UnityEngine;


public class AndroidAdapter : IAdsAdapter
{
	private bool m_hasRemoveAd = false;
	private bool m_hasPopAdsInGameMode = false;
	private float m_lastTime = 0f;
	private float m_refreshCanPlayVideoStateTime = 0f;
	private bool m_canPlayVideo = false;
	private bool m_resumeAdOff = false;
  /// <summary>
  /// Static, so every adapter shares one bridge instance, and each constructor replaces it.
  /// </summary>
  private static AndroidJavaObject _plugin = null;
	static private AndroidJavaClass SDKAgent;
  static private string UAPLUGIN_PATH = "com.zymobile.yunbubinder.GPPluginBridge";
  
    public AndroidAdapter(){
     using(var pluginClass = new AndroidJavaClass(UAPLUGIN_PATH))
            _plugin = pluginClass.CallStatic<AndroidJavaObject>("getInstance");
			SDKAgent = new AndroidJavaClass("com.magicseven.lib.SDKAgent");
    }
    #region IAdsAdapter implementation
	public bool HasBuyRemoveAds {
		get {
			return m_hasRemoveAd;
		}
		set {
			// Setting false never clears the flag, and the DB key records the purchase.
			if (value && !m_hasRemoveAd) {
				m_hasRemoveAd = true;
				DB.SetInt ("AdsRemoved", 1);
				// erase banner ads right after user bought remove ads item.
				GlobalVars.Ads.HideBanner ();

            }
        }
    }

	public bool HasPopAdsInGameMode {
		get {
			return m_hasPopAdsInGameMode;
		}
		set {
			m_hasPopAdsInGameMode = value;
		}
	}

	public float LastTime {
		get {
			return m_lastTime;
		}
		set {
			m_lastTime = value;
		}
    }

    public bool CanPlayVideo(string id = "")
    {
		// Always queries the "main" placement, whatever id is passed.
		return SDKAgent.CallStatic<bool>("hasVideo", "main" );
    }

    public bool DoIsGiftAdAvailable(string id = "")
    {
		return SDKAgent.CallStatic<bool>("hasInterstitialGift","gift" );
    }

    public bool GetNativeAdLoaded()
    {
		return SDKAgent.CallStatic<bool>("hasNative", "main");
    }

    public void ShowBanner()
    {
		if(HasBuyRemoveAds)
		{
			return;
		}
        _plugin.Call("showBanner");
    }

    public void HideBanner()
    {
        // Hiding is not blocked by the remove-ads flag.
        _plugin.Call("hideBanner");
    }

    public void ShowNativeAD()
    {
		if(HasBuyRemoveAds)
		{
			return;
		}
        _plugin.Call("showNativeAd");
    }

    public void HideNativeAD()
    {
        _plugin.Call("hideNativeAd");
    }

    public bool IsGiftAdAvailable(string id = "")
    {
		return SDKAgent.CallStatic<bool>("hasInterstitialGift", "gift");
    }

    public bool IsInsertADReady(string id = "")
    {
		return SDKAgent.CallStatic<bool>("hasInterstitial", id);
    }

    public void OnPause()
    {
    }

    public void OnResume()
    {
    }

    public void SDKExit()
    {
        _plugin.Call("SDKExit");
    }

    public void SetLevel(int level)
    {
		SDKAgent.CallStatic("setLevel", level);
    }

    public void SetResumeAdOff(bool b)
    {
    }

	public void ShowGiftAd(Action callBack, string id = "")
    {
		
		SDKAgent.CallStatic("showInterstitialGift","gift");
    }

	public bool ShowInsertAD(string id = "")
    {
		if(HasBuyRemoveAds)
		{
			// Returns false when ads are removed, and true once the request is passed on, whether
			// or not an interstitial was ready.
			return false;
		}
		SDKAgent.CallStatic("showInterstitial", id);
		return true;
    }

	public bool ShowInsertAD(bool withInterval = true, string id = ""){
		if(HasBuyRemoveAds)
		{
			return false;
		}
		SDKAgent.CallStatic("showInterstitial", id);
		return true;
	}

	public void ShowVideo(Action callBack, string id = "")
    {
		SDKAgent.CallStatic("showVideo", "main");
		// callBack runs as soon as the showVideo call returns, and a null callBack throws
		// NullReferenceException.
		callBack();
    }
    #endregion


}
