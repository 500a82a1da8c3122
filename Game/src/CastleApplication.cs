/*
 * Runs the game at the application level: it sizes the virtual screen, shows the loading panel,
 * builds managers and windows in numbered loading steps, creates the login and game states, and
 * ticks its managers each frame once loading is done. Init records the instance as Singleton, so
 * code such as the sun effect can read Width only after Init has run. LoadAsync queues resource
 * requests, and DoUpdate polls them each frame, passing each loaded object to its callback and
 * dropping the request. Pause and resume stop and restart music and forward the event to analytics
 * and the ad adapter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class CastleApplication : Match3Application
{
  /// <summary>
  /// Pending async loads, added by LoadAsync and removed by DoUpdate after their callback runs.
  /// </summary>
  private List<CastleApplication.LoadRequest> loadRequest = new List<CastleApplication.LoadRequest>();
  /// <summary>
  /// Optional hook called every frame after the managers update, but only once loading has
  /// finished.
  /// </summary>
  public Action PerFrameAction;
  public Rect cameraRect;
  public bool isIphoneX;
  public bool isNarrowScreen;
  public bool resumePlayMusic;

  public static CastleApplication Singleton { get; private set; }

  /// <summary>
  /// Height is fixed at 640 and width is scaled by the screen's aspect. A 1920x1080 screen gives
  /// 640/1080*1920 ≈ 1137, while 1024x768 gives 853, which is under 1000 and marks the screen as
  /// narrow.
  /// </summary>
  public override void CalcWH()
  {
    this.Height = 640;
    this.Width = 640 * Screen.width / Screen.height + 1;
    this.IsWideMode = true;
    this.Factor3D = 1f;
    float heightScale = (float) this.Height / (float) Screen.height;
    this.Width = (int) ((double) heightScale * (double) Screen.width);
    if (this.Width >= 1000)
      return;
    this.isNarrowScreen = true;
  }

  public override void Init()
  {
    LocalUser.Current.ContinuousLoginCount = DB.GetInt("ContinuousLoginCount");
    CastleApplication.Singleton = this;
    GameObject uiRoot = GameObject.Find("NGUIRootUI");
    string name = "LoadingPanel";
    // The loading panel is created and parented under the UI root before base.Init runs.
    GameObject instance = UnityEngine.Object.Instantiate(Resources.Load("StartObjects/" + name)) as GameObject;
    instance.transform.parent = uiRoot.transform;
    instance.transform.localPosition = Vector3.zero;
    instance.transform.localScale = Vector3.one;
    instance.name = name;
    base.Init();
    UITexture loadingTexture = UI_Extensions.FindChild<UITexture>(instance.transform, "Texture");
    // The loading image is 2 units larger than the virtual screen in each dimension.
    loadingTexture.width = this.Width + 2;
    loadingTexture.height = this.Height + 2;
    this.cameraRect = new Rect(0f, 0f, 1f, 1f);
    if (this.isNarrowScreen)
    {
      loadingTexture.height = this.Height + 2;
      // On a narrow screen the width follows the height instead: at height 642 it becomes about
      // 1.78 × 642 ≈ 1141.
      loadingTexture.width = (int) ((double) loadingTexture.height * 1.77777779102325);
    }
    SingletonClass<UserData>.Singleton.CheckDataUpdate();
  }

  /// <summary>
  /// Handles numbered loading steps. A step without a case, such as 3, does nothing here.
  /// </summary>
  public override void OnLoadingSteps(int step)
  {
    switch (step)
    {
      case 1:
        // Reading these Singleton properties and constructing the notification manager are done
        // for their side effects; the locals are never read afterwards.
        CastleMissionManager missionManager = CastleMissionManager.Singleton;
        CollectionManager collectionManager = CollectionManager.Singleton;
        CastleFlyEffectManager flyEffectManager = CastleFlyEffectManager.Singleton;
        StoryManager storyManager = StoryManager.Singleton;
        NotificationManager notificationManager = new NotificationManager();
        CapsConfig.Instance.LoadHardScores();
        break;
      case 2:
        UIWindowManager.Singleton.CreateWindow<UILoading>();
        UIWindowManager.Singleton.CreateWindow<UIStageInfo>();
        // The name-change and dialog windows are created only when exactly one stage is available.
        if (LocalUser.Current.StageAvailableCount != 1)
          break;
        UIWindowManager.Singleton.CreateWindow<UIChangeName>();
        UIWindowManager.Singleton.CreateWindow<UIDialog>();
        UIWindowManager.Singleton.CreateWindow<UIDialogBase>();
        break;
      case 4:
        CapsConfig.Instance.LoadLevelMap();
        CapsConfig.Instance.LoadPayScores();
        break;
      case 5:
        FtueManager ftueManager = new FtueManager();
        break;
      case 6:
        HudManager.Singleton.RefreshMenu();
        AdjustInit.Init();
        SingletonClass<AdjustManager>.Singleton.TimeStart("time");
        SingletonClass<AdjustManager>.Singleton.OnLogin();
        // Ads count as removed if the removal was saved or the total purchase amount is above
        // zero.
        if (DB.GetInt("AdsRemoved") == 1 || PaymentManager.PurchaseInTotal > 0f)
          GlobalVars.Ads.HasBuyRemoveAds = true;
        break;
    }
  }

  protected override State DoCreateState(int stateEnum)
  {
    switch ((StateEnum) stateEnum)
    {
      case StateEnum.Login:
        return new LoginStateImpl();
      case StateEnum.Game:
        return new GameStateImpl();
      default:
        return null;
    }
  }

  /// <summary>
  /// Nothing is updated until loading has finished.
  /// </summary>
  protected override void DoUpdate()
  {
    if (!this.m_bLoadingFinished)
      return;
    base.DoUpdate();
    CastleMissionManager.Singleton.Update();
    CastleCameraEffectManager.Singleton.Update();
    CastleFlyEffectManager.Singleton.Update();
    SingletonClass<AdjustManager>.Singleton.Update();
    if (this.PerFrameAction != null)
      this.PerFrameAction();
    if (this.loadRequest.Count <= 0)
      return;
    for (int index = 0; index < this.loadRequest.Count; ++index)
    {
      // A finished request passes its asset to the callback, cast to GameObject (null if it is not
      // one), and is then removed.
      if (this.loadRequest[index].request.isDone)
      {
        this.loadRequest[index].cb(this.loadRequest[index].request.asset as GameObject);
        this.loadRequest.RemoveAt(index);
      }
    }
  }

  public override bool CheckLoadingFinished()
  {
    return FtueManager.IsLoadingFinished();
  }

  public override void EnterLoading()
  {
    GameObject centerAnchor = GameObject.Find("NGUIRootUI/CenterAnchor");
    GameObject colorMaskPrefab = Resources.Load("StartObjects/ColorMaskSprite") as GameObject;
    GameObject colorMask = UnityEngine.Object.Instantiate<GameObject>(colorMaskPrefab);
    colorMask.transform.parent = centerAnchor.transform;
    colorMask.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    colorMask.transform.localScale = new Vector3(1f, 1f, 1f);
    colorMask.name = "ColorMaskSprite";
    CameraEffectManager.Singleton.SetColorMask(colorMask.GetComponent<UISprite>());
    colorMask.gameObject.SetActive(false);
  }

  public override void OnApplicationQuit()
  {
    base.OnApplicationQuit();
    RoleLog.Singleton.CloseStream();
  }

  public override void OnApplicationPause(bool bPause)
  {
    // Pause and resume are ignored until global initialisation finishes.
    if (!GlobalVars.InitFinished)
      return;
    base.OnApplicationPause(bPause);
    if (bPause)
    {
      if (GlobalVars.UseMusic)
        AudioController.StopMusic();
      SingletonClass<AdjustManager>.Singleton.OnPause();
      GlobalVars.Ads.OnPause();
    }
    else
    {
      // A pending resumePlayMusic flag turns music back on once and is then cleared.
      if (this.resumePlayMusic)
      {
        GlobalVars.UseMusic = true;
        this.resumePlayMusic = false;
      }
      if (GlobalVars.UseMusic)
      {
        // Challenge, normal and riddle modes resume the match music; every other flow resumes the
        // map music.
        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
          Util.PlayMusic("match");
        else
          Util.PlayMusic("MapMusic");
      }
      SingletonClass<AdjustManager>.Singleton.OnResume();
      GlobalVars.Ads.OnResume();
    }
  }

  /// <summary>
  /// Starts a Resources async load. The callback runs from DoUpdate on a later frame, once the
  /// request is done and loading has finished.
  /// </summary>
  public void LoadAsync(string path, Action<GameObject> cb)
  {
    ResourceRequest resourceRequest = Resources.LoadAsync(path);
    this.loadRequest.Add(new CastleApplication.LoadRequest()
    {
      request = resourceRequest,
      cb = cb
    });
  }

  protected override void InitAdsAdapter()
  {
    // The ad adapter is always the Android one here.
    GlobalVars.Ads = new AndroidAdapter();
  }

  /// <summary>
  /// Pairs a pending resource request with the callback that receives its loaded object.
  /// </summary>
  private class LoadRequest
  {
    public ResourceRequest request;
    public Action<GameObject> cb;
  }
}
