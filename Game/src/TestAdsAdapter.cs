/*
 * IAdsAdapter that does no ad work. Availability and show queries report success, setters and show
 * calls do nothing, and video availability is the one answer controlled through canPlayVideo.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// An ad adapter only for testing.
/// </summary>
public class TestAdsAdapter : IAdsAdapter
{
  /// <summary>
  /// Set by each constructor call, so it refers to the most recently created adapter.
  /// </summary>
  public static TestAdsAdapter Instance; //Only used for test

  public TestAdsAdapter()
  {
    Instance = this;
  }

  /// <summary>
  /// Always reports ads as removed and ignores writes.
  /// </summary>
  bool IAdsAdapter.HasBuyRemoveAds
  {
    get
    {
      return true;
    }
    set
    {
    }
  }

  bool IAdsAdapter.HasPopAdsInGameMode
  {
    get
    {
      return true;
    }
    set
    {
    }
  }

  /// <summary>
  /// Always returns zero and ignores writes.
  /// </summary>
  float IAdsAdapter.LastTime
  {
    get
    {
      return 0.0f;
    }
    set
    {
    }
  }

  /// <summary>
  /// The only configurable answer. It starts false, so CanPlayVideo reports false until it is set.
  /// </summary>
  public bool canPlayVideo;  //Only used for test

  bool IAdsAdapter.CanPlayVideo(string id)
  {
    return canPlayVideo;
  }

  bool IAdsAdapter.DoIsGiftAdAvailable(string id)
  {
    return true;
  }

  bool IAdsAdapter.GetNativeAdLoaded()
  {
    return true;
  }

  void IAdsAdapter.HideBanner()
  {
  }

  void IAdsAdapter.HideNativeAD()
  {
  }

  bool IAdsAdapter.IsGiftAdAvailable(string id)
  {
    return true;
  }

  bool IAdsAdapter.IsInsertADReady(string id)
  {
    return true;
  }

  void IAdsAdapter.OnPause()
  {
  }

  void IAdsAdapter.OnResume()
  {
  }

  void IAdsAdapter.SDKExit()
  {
  }

  void IAdsAdapter.SetLevel(int level)
  {
  }

  void IAdsAdapter.SetResumeAdOff(bool b)
  {
  }

  void IAdsAdapter.ShowBanner()
  {
  }

  /// <summary>
  /// Callbacks passed to ShowGiftAd and ShowVideo are never invoked.
  /// </summary>
  void IAdsAdapter.ShowGiftAd(Action callBack, string id)
  {
  }

  bool IAdsAdapter.ShowInsertAD(string id)
  {
    return true;
  }

  bool IAdsAdapter.ShowInsertAD(bool withInterval, string id)
  {
    return true;
  }

  void IAdsAdapter.ShowNativeAD()
  {
  }

  void IAdsAdapter.ShowVideo(Action callBack, string id)
  {
  }
}
