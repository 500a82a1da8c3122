using System.Collections.Generic;
using UnityEngine;

// The pre-level window for GlobalVars.CurStageNum: its targets, the pre-game boosters to pick, Play.
// Opened from the map (Show) or after a failed level (ShowRetry).
public class UIStageInfo : UIWindow
{
    private const int MaxTargets = 4;

    private bool m_isRetry;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("PlayBtn", OnPlayBtn);
        AddChildComponentMouseClick("CloseBtn", OnBackKey);
        PurchasedItem[] items = SingletonClass<PreGameItem>.Singleton.Items;
        for (int i = 0; i < items.Length; i++)
        {
            int index = i;
            AddChildComponentMouseClick("PreGameItem" + (i + 1), () => OnPreGameItemClick(index));
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        GetChildComponent<UILabel>("StageNum").text = GlobalVars.CurStageNum.ToString();
        List<CollectData> targets = StageData.LoadStageTarget(GlobalVars.CurStageNum);
        for (int i = 0; i < MaxTargets; i++)
        {
            Transform item = GetChildComponent<Transform>("Targets/Item" + (i + 1));
            item.gameObject.SetActive(i < targets.Count);
            if (i < targets.Count)
            {
                RefreshTargetItem(item, targets[i]);
            }
        }
        SingletonClass<PreGameItem>.Singleton.Clear();
        RefreshPreGameItems();
    }

    // Closing the retry window gives the level up and goes back to the map.
    public override void OnBackKey()
    {
        base.OnBackKey();
        if (m_isRetry)
        {
            GameState.Instance.BackToMap();
        }
    }

    public static void Show()
    {
        UIStageInfo window = UIWindowManager.Singleton.GetUIWindow<UIStageInfo>();
        window.m_isRetry = false;
        BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(window);
    }

    public static void ShowRetry()
    {
        UIStageInfo window = UIWindowManager.Singleton.GetUIWindow<UIStageInfo>();
        window.m_isRetry = true;
        GameState.Instance.PopUpWindow(window);
    }

    public static void RefreshTargetItem(Transform item, CollectData target)
    {
        item.FindChild<UISprite>("Icon").spriteName = GameUtil.GetCollectIconSpriteName(target.BlockColor);
        item.FindChild<UILabel>("Num").text = target.CollectCount.ToString();
    }

    // An owned booster is picked or dropped; one not owned is offered for sale (UIGetItem calls back here after buying).
    public void OnPreGameItemClick(int preGameItemIndex)
    {
        PreGameItem preGameItem = SingletonClass<PreGameItem>.Singleton;
        PurchasedItem item = preGameItem.Items[preGameItemIndex];
        if (GameUserItemManager.Instance.GetItemCount(item) > 0)
        {
            preGameItem.SetUse(preGameItemIndex, !preGameItem.IsUse(preGameItemIndex));
            RefreshPreGameItems();
        }
        else
        {
            UIGetItem.Show(item, "UIStageInfo", true);
        }
    }

    private void RefreshPreGameItems()
    {
        PreGameItem preGameItem = SingletonClass<PreGameItem>.Singleton;
        for (int i = 0; i < preGameItem.Items.Length; i++)
        {
            Transform button = GetChildComponent<Transform>("PreGameItem" + (i + 1));
            button.FindChild<UILabel>("Num").text = GameUserItemManager.Instance.GetItemCount(preGameItem.Items[i]).ToString();
            button.FindChild("Selected").gameObject.SetActive(preGameItem.IsUse(i));
        }
    }

    // A level costs one heart (a win gives it back); with none left the hearts window opens instead.
    private void OnPlayBtn()
    {
        if (HeartManager.HeartCount <= 0)
        {
            UINoMoreHearts.gotoGame = true;
            BaseApplication.BaseSingleton.mCurGameState.PopUpSubWindow(UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>());
            return;
        }
        HeartManager.AddHeart(-1);
        GlobalVars.CurStageData = StageData.LoadStageData(GlobalVars.CurStageNum);
        if (m_isRetry)
        {
            // The level starts afresh in a new game state; the failure animation goes, as on the way back to the map.
            UILoadingGame.ShowLoading(() =>
            {
                if (UIWindowManager.Singleton.IsVisible<UIFailedAnim>())
                    UIWindowManager.Singleton.GetUIWindow<UIFailedAnim>().HideWindow(true);
                BaseApplication.BaseSingleton.ChangeState((int)StateEnum.Game);
            });
        }
        else
        {
            LoginStateImpl.Instance.GotoGame();
        }
    }
}
