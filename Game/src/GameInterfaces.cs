/*
 * Declares the contracts the game calls through for ads, the board's AI, effect and scene hooks,
 * HTTP request headers for a cloud server, and in-app payment. Any class that implements one can
 * stand behind the same call sites. Each interface only lists members and carries no state of its
 * own. The header setters work on a BestHTTP HTTPRequest, and PayImplement reports its setup
 * progress as a PayImplementState.
 */
using System;
using UnityEngine;
using BestHTTP;

/// <summary>
/// Most members take an optional string id, so a caller may leave it out.
/// </summary>
public interface IAdsAdapter
{
    void ShowBanner();
    void HideBanner();
    void SetLevel(int level);
    bool CanPlayVideo(string id = "");
    void ShowVideo(Action callBack, string id = "");
    bool IsInsertADReady(string id = "");
    bool ShowInsertAD(bool withInterval = true, string id = "");
    /// <summary>
    /// A call with a single string argument, such as ShowInsertAD("x"), binds to this overload
    /// because a string cannot convert to bool.
    /// </summary>
    bool ShowInsertAD(string id = "");
    void SetResumeAdOff(bool b);
    void ShowNativeAD();
    void HideNativeAD();
    bool IsGiftAdAvailable(string id = "");
    bool DoIsGiftAdAvailable(string id = "");
    void ShowGiftAd(Action callBack, string id = "");
    bool GetNativeAdLoaded();
    void SDKExit();
    void OnPause();
    void OnResume();
    bool HasBuyRemoveAds { get; set; }
    bool HasPopAdsInGameMode { get; set; }
    float LastTime { get; set; }
}

public interface IBlockAreaAI
{
    /// <summary>
    /// SyncGameArea passes the whole board as two 2D arrays plus the stage data, while the other
    /// three methods pass only single positions or nothing.
    /// </summary>
    void SyncGameArea(CapBlock[,] blocks, GridData[,] gridDatas, StageData stageData);
    void SyncExchangeBlock(Position p1, Position p2);
    void SyncDoubleClickBomb(Position p);
    void SyncDropEnd();
}

public interface IBlockAreaEffect
{
    /// <summary>
    /// Takes a cell as two ints, where the other effect methods take a Position.
    /// </summary>
    void CollectGoldEffect(int i, int j);
    void AddCollectNestEffect(Position pos, Position fromPos, CollectData collect);
    void BombExplodeEffect(Position position);
    void PlaneExplodeEffect(Position position, float delay);
    void PlaneHitEffect(Position position, float delay);
    void AddGridFlash(Position pos, float delay = 0f);
    void HitNestEffect(PowerDownEnum pd, Position pos);
}

public interface IBlockAreaGame
{
    GameObject GetGameAreaObject();
    Transform GetCapInstance();
    /// <summary>
    /// Each axis has its own method, which takes one grid index and returns a float.
    /// </summary>
    float GetXPosF(int x);
    float GetYPosF(int y);
    void InitMultiBlock(int x, int y);
    BlockInGame GetGameBlock(int x, int y);
}

/// <summary>
/// Has one setter per request kind. Each receives the request to fill and a HeadParameters and
/// returns void, so any header must be written onto the request itself.
/// </summary>
public interface IServerHead
{
    void SetRegisterHead(HTTPRequest request, HeadParameters head);
    void SetLoginHead(HTTPRequest request, HeadParameters head);
    void SetLoginTokenHead(HTTPRequest request, HeadParameters head);
    void SetRefreshHead(HTTPRequest request, HeadParameters head);
    void SetQueryHead(HTTPRequest request, HeadParameters head);
    void SetUpdateUserHead(HTTPRequest request, HeadParameters head);
    void SetUpdateObjectHead(HTTPRequest request, HeadParameters head);
    void SetDeleteHead(HTTPRequest request, HeadParameters head);
    void SetServerEndPointHead(HTTPRequest request, HeadParameters head);
    void SetDownLoadHead(HTTPRequest request, HeadParameters head);
    void SetUploadLoadImgHead(HTTPRequest request, HeadParameters head);
    void SetUploadLoadTextHead(HTTPRequest request, HeadParameters head);
    void SetPublishHead(HTTPRequest request, HeadParameters head);
}

public interface PayImplement
{
    bool IsShowWaitUI();
    void InitPayment();
    /// <summary>
    /// A caller that passes only the product ID gets PurchaseMethod.None and an empty SDK pay type.
    /// </summary>
    void Purchase(string productID, PurchaseMethod payType = PurchaseMethod.None, string sdkPayType = "");
    void AddProduct(string productID);
    string GetProductPrice(string productID);
    void RestorePurchases();
    void RenewSubscriptions();
    PayImplementState GetInitState();
}
