/*
 * Builds and drives the main HUD: it loads the UIHud prefab under the NGUI centre anchor, caches
 * its labels, images and buttons, and wires click handlers to them. Screens call HideAllItem,
 * ShowMapItems, ShowRes, JustShowMainMenu or the single-corner helpers, which play each corner's
 * TweenPosition forward (shown) or in reverse (hidden). Update refreshes the heart timer and eases
 * the coin label toward m_nextCoinNum, which RefreshMenu sets from LocalUser. Reward animations
 * run from PlayFlyRewards: gold goes through PlayFlyEffect, which credits the coins when the first
 * coin lands, and items go through FlyItem after they are already granted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HudManager : SingletonClass<HudManager> {

    public bool m_bShowMainMenu;
    public bool IsMainMuneShowingExtend;

    private GameObject mUIObject;
    private TweenPosition m_topLeft;
    private TweenPosition m_topRight;
    private TweenPosition m_bottomLeft;
    private TweenPosition m_bottomRight;
    private Transform m_heartBoard;
    private Transform m_coinBoard;

    private UILabel m_starNum;
    private UILabel m_coinNum;
    private UILabel m_heartTime;
    private UILabel m_heartNum;
    private UILabel m_stageNum;
    private UISprite m_heartImage;
    private Animation m_starImage;
    private Animation m_coinImage;

    private Transform m_playBtn;
    private Transform m_testBtn;

    private Transform m_videoBtn;

    /// <summary>
    /// Time of the last heart-label refresh, used to hold RefreshHeart to at most one update per
    /// second.
    /// </summary>
    private float m_lastRefreshTime;

    /// <summary>
    /// Coin count the label is animating toward; m_curCoinNum is the value currently shown, and
    /// Update moves it one step per call.
    /// </summary>
    private int m_nextCoinNum;
    private int m_curCoinNum;
    private float m_coinTime;

    /// <summary>
    /// Needs "NGUIRootUI/CenterAnchor" in the scene and the "UIPrefab/UIHud" resource to exist
    /// before the singleton is first created.
    /// </summary>
    public HudManager() {
        GameObject uiRoot = GameObject.Find("NGUIRootUI/CenterAnchor");
        GameObject asset = (Resources.Load("UIPrefab/UIHud") as GameObject);
        mUIObject = GameObject.Instantiate(asset);
        // Position and scale are reset after parenting so the HUD sits at the anchor's origin at
        // unit scale, whatever the prefab stored.
        mUIObject.transform.parent = uiRoot.transform;
        mUIObject.transform.localPosition = new Vector3(0, 0, 0);
        mUIObject.transform.localScale = new Vector3(1, 1, 1);
        mUIObject.name = "UIHud";

        m_topLeft = GetChildComponent<TweenPosition>("TopLeft");
        m_topRight = GetChildComponent<TweenPosition>("TopRight");
        m_bottomLeft = GetChildComponent<TweenPosition>("BottomLeft");
        m_bottomRight = GetChildComponent<TweenPosition>("BottomRight");

        // These lookups search under the corner groups, so the four corner tweens must be found
        // first.
        m_starNum = m_topRight.transform.FindChild<UILabel>("StarBoard/StarNum");
        m_heartBoard = m_topLeft.transform.FindChild("HeartBoard");
        m_heartTime = m_heartBoard.FindChild<UILabel>("HeartTime");
        m_heartNum = m_heartBoard.FindChild<UILabel>("HeartNum");
        m_coinBoard = m_topLeft.transform.FindChild("CoinBoard");
        m_coinNum = m_coinBoard.FindChild<UILabel>("CoinNum");
        m_playBtn = m_bottomRight.transform.FindChild("PlayBtn");
        m_stageNum = m_playBtn.transform.FindChild<UILabel>("StageNum");
        m_heartImage = m_heartBoard.FindChild<UISprite>("HeartImage");
        m_starImage = m_topRight.transform.FindChild<Animation>("StarBoard/StarImage");
        m_coinImage = m_coinBoard.FindChild<Animation>("CoinImage");
        m_playBtn = m_bottomRight.transform.FindChild("PlayBtn");

        AddChildComponentMouseClick("MissionBtn", OnMissionBtn);
        AddChildComponentMouseClick("PlayBtn", OnPlayBtn);
        AddChildComponentMouseClick("AddHeartBtn", OnAddHeartBtn);
        AddChildComponentMouseClick("AddCoinBtn", OnAddCoinBtn);
        AddChildComponentMouseClick("SettingBtn", OnSettingBtn);
        // The test and video buttons are kept because their visibility changes later;
        // RefreshTestBtn needs m_testBtn assigned.
        m_testBtn = AddChildComponentMouseClick("TestBtn", OnTestBtn);
        m_videoBtn = AddChildComponentMouseClick("VideoAdsBtn", OnVideoAdsBtn);
        RefreshTestBtn();

        // Both counters start equal so Update does not animate the coin label on the first frame.
        m_nextCoinNum = LocalUser.Current.Coins;
        m_curCoinNum = LocalUser.Current.Coins;
        RefreshMenu();
        RefreshVideoAdsBtn();
        // force bypasses the one-second throttle so the heart labels are filled at once.
        RefreshHeart(true);

        // Puts the top corners at the tween's start, the same end that PlayReverse in HideAllItem
        // moves them to.
        m_topLeft.ResetToBeginning();
        m_topRight.ResetToBeginning();
    }

    public void RefreshTestBtn()
    {
        // Call again whenever the dev-mode flag changes; the button is only toggled here.
        m_testBtn.gameObject.SetActive(GameEnviroment.Instance.OpenDevModeOnMobile);
    }

    /// <summary>
    /// Returns the found transform so callers can keep the button for later show or hide calls.
    /// </summary>
    public Transform AddChildComponentMouseClick(string componentName, EventDelegate.Callback callback) {
        Transform findTransform = UIToolkits.FindChild(mUIObject.transform, componentName);
        UIToolkits.AddChildComponentMouseClick(findTransform.gameObject, callback);
        return findTransform;
    }

    public T GetChildComponent<T>(string componentName) where T : Component {
        return UIToolkits.FindComponent<T>(mUIObject.transform, componentName);
    }

    public void HideAllItem() {
        m_topLeft.PlayReverse();
        m_topRight.PlayReverse();
        m_bottomLeft.PlayReverse();
        m_bottomRight.PlayReverse();
        RefreshMenu();
    }

    public void ShowMapItems() {
        m_topLeft.PlayForward();
        m_topRight.PlayForward();
        m_bottomLeft.PlayForward();
        m_bottomRight.PlayForward();
        RefreshMenu();
        RefreshVideoAdsBtn();
    }

    /// <summary>
    /// Shows only the top counters and hides the video button, whatever RefreshVideoAdsBtn last
    /// decided.
    /// </summary>
    public void ShowRes() {
        m_topLeft.PlayForward();
        m_topRight.PlayForward();
        m_bottomLeft.PlayReverse();
        m_bottomRight.PlayReverse();
        RefreshMenu();
        m_videoBtn.gameObject.SetActive(false);
    }

    public void JustShowMainMenu()
    {
        m_topLeft.PlayReverse();
        m_topRight.PlayReverse();
        m_bottomLeft.PlayForward();
        m_bottomRight.PlayForward();
        RefreshMenu();
    }

    public void ShowMissionBtn()
    {
        m_bottomLeft.PlayForward();
    }

    public void HideMissionBtn()
    {
        m_bottomLeft.PlayReverse();
    }

    public void ShowStageBtn()
    {
        m_bottomRight.PlayForward();
    }
    /// <summary>
    /// The step grows with the gap: over 2000 it is 789, over 200 it is 71, over 20 it is 7,
    /// otherwise 1. Going from 0 to 250 shows 71, 78, 85 and so on. The step never exceeds the gap,
    /// so the count never overshoots, and at most one of the two adjustments runs.
    /// </summary>
    public void Update() {
        RefreshHeart();
        if (m_curCoinNum != m_nextCoinNum) {
            int add = 1;
            if (Math.Abs(m_curCoinNum - m_nextCoinNum) > 2000) {
                add = 789;
            }
            else if (Math.Abs(m_curCoinNum - m_nextCoinNum)>200)
            {
                add = 71;
            }
            else if (Math.Abs(m_curCoinNum - m_nextCoinNum)>20)
            {
                add = 7;
            }
            
            if (m_curCoinNum < m_nextCoinNum) {
                m_curCoinNum += add;
            }
            if (m_curCoinNum > m_nextCoinNum) {
                m_curCoinNum -= add;
            }
            m_coinNum.text = m_curCoinNum.ToString();
        }
    }

    public void SubmitRewards(string type, string name) {
    }

    /// <summary>
    /// Uses one source for every reward entry, filling an array as long as rewards.Items so the
    /// indices match those the array overload reads.
    /// </summary>
    public void PlayFlyRewards(GameRewards rewards, Transform trans, Action endCb = null, float goldDelayTime = 0.6f) {
        var sources = new Transform[rewards.Items.Count];
        for (int i = 0; i < sources.Length;i++) {
            sources[i] = trans;
        }
        this.PlayFlyRewards(rewards, sources, endCb, goldDelayTime);
    }

    /// <summary>
    /// Gold flies into the coin counter. Items are granted at once, then fly to the play button
    /// after 0.3 s. endCb runs only after both groups finish. goldDone and itemsDone are shared by
    /// the closures, so whichever side finishes last fires the callback. trans must hold at least
    /// one entry per reward item, indexed the same way.
    /// </summary>
    public void PlayFlyRewards(GameRewards rewards, Transform[] trans, Action endCb = null, float goldDelayTime = 0.6f) {
        var items = new List<PurchasedItem>();
        var froms = new List<Transform>();
        var nums = new List<int>();
        // goldDone starts true so that, with no gold entry, the items callback alone can fire
        // endCb.
        var goldDone = true;
        var itemsDone = false;
        // 金币特效后，飞道具特效
        for (int i = 0; i < rewards.Items.Count; i++) {
            switch (rewards.Items[i].Type) {
                case GameRewardType.Gold:
                    goldDone = false;
                    HudManager.Instance.PlayFlyEffect(HudFlyEffect.Coin, trans[i], rewards.Items[i].Value, () => {
                        goldDone = true;
                        if (itemsDone) {
                            if (endCb != null) endCb();
                        }
                    });
                    break;
                case GameRewardType.Item:
                    items.Add(rewards.Items[i].ItemId);
                    froms.Add(trans[i]);
                    nums.Add(rewards.Items[i].Value);
                    // Items are added to the inventory here, before any animation plays.
                    GameUserItemManager.Instance.AddItem(rewards.Items[i].ItemId, rewards.Items[i].Value, rewards.Items[i].TimeLimit);
                    break;
            }
        }
        if (items.Count > 0) {
            // Slides the bottom-right corner in so the play button, which the items fly to, is on
            // screen.
            m_bottomRight.PlayForward();
            Timer.AddDelayFunc(0.3f, () => { this.PlayFlyItems(items, froms, nums, () => {
                itemsDone = true;
                if (goldDone) {
                    if (endCb != null) endCb();
                }
            }); });
        } else {
            itemsDone = true;
        }
    }

    /// <summary>
    /// Only the first item carries endCb, so the callback fires when that item's particles have all
    /// landed. The list must be non-empty; PlayFlyRewards only calls this when it has items.
    /// </summary>
    public void PlayFlyItems(List<PurchasedItem> items, List<Transform> froms, List<int> nums, System.Action endCb) {
        FlyItem(items[0], froms[0], nums[0], endCb);
        for (int i = 1; i < items.Count; i++) {
            FlyItem(items[i], froms[i],  nums[i], null);
        }
    }

    /// <summary>
    /// Spawns num particles from the source to the play button. Sources right of screen centre (10
    /// px margin) launch leftward and faster upward. Each later particle starts 50 px/s faster
    /// horizontally so they spread out. endCb runs once, when the last particle lands.
    /// </summary>
    public void FlyItem(PurchasedItem item, Transform from, int num, System.Action endCb) {
        // Source and target are both converted to screen positions through the popup window's
        // camera.
        Camera popupcam = LoginState.Instance.GetPopUpWindow().CurCamera;
        Vector2 frompos = GameUtil.GetUIObjectScreenPos(from, popupcam);
        int middle = BaseApplication.BaseSingleton.Width / 2;
        var topos = GameUtil.GetUIObjectScreenPos(m_bottomRight.transform.FindChild("PlayBtn"), popupcam);
        var dir = 1f;
        var speedy = 200f;
        if (frompos.x > middle + 10) {
            speedy = 300f;
            dir = -1f;
        }
        // Shared by every particle's landing closure to count arrivals.
        int landed = 0;
        for (int i = 0; i < num; i++) {
            var attr = new FlyAttractor();
            attr.attractor = topos;
            attr.attractorAcc = 500;
            attr.gravity = 100;
            attr.startTime = Time.realtimeSinceStartup;
            attr.startAttractWaitTime = UnityEngine.Random.Range(0.2f, 0.4f);
            // For i = 0, 1, 2 the horizontal speed is 200, 250, 300, negated when the source is
            // right of centre.
            attr.startSpeed = new Vector2((200 + (50 * i)) * dir, speedy);
            FlyEffectManager.Singleton.AddFlyEffectWithAttractorOnUIReverse(attr, item.ToString(), frompos, () =>{
                if (++landed == num && endCb != null) endCb();
            });
        }
    }

    public void OnQuitClicked()
    {
    }
    /// <summary>
    /// Sets the animation target and also writes the coin label directly; while a gap remains,
    /// Update overwrites that text with the eased value.
    /// </summary>
    public void RefreshMenu() {
        m_nextCoinNum = LocalUser.Current.Coins;
        m_starNum.text = SingletonClass<UserData>.Singleton.Star.ToString();
        m_coinNum.text = LocalUser.Current.Coins.ToString();
        m_stageNum.text = LocalUser.Current.StageAvailableCount.ToString();
        // The play button is hidden once every stage in CapsConfig.TotalStageCount is finished.
        m_playBtn.gameObject.SetActive(LocalUser.Current.FinishedStageCount < CapsConfig.TotalStageCount);
    }

    public void RefreshHeart(bool force=false) {
        if (!force && Timer.GetSysTimeSinceStartUp() - m_lastRefreshTime < 1f) {
            return;
        }
        // The count label takes the value read before HeartManager.RefreshHeart runs, while the
        // timer text below reads after it.
        m_heartNum.text = HeartManager.HeartCount.ToString();
        HeartManager.RefreshHeart();
        m_lastRefreshTime = Timer.GetSysTimeSinceStartUp();
        if (HeartManager.HeartCount >= HeartManager.MaxHeartCount) {
            m_heartTime.text = Localization.Get("UIHudHeartMax");
        } else {
            int interval = HeartManager.GetHeartInterval();
            TimeSpan elapsed = GlobalVars.TimeUtcNow - HeartManager.GetHeartTime;
            // With an interval of 1800 s and 600 s elapsed since the heart time, remain is 1200 s,
            // which is passed to Util.GetTimeStrMS for display.
            int remain = interval - (int)elapsed.TotalSeconds;
            m_heartTime.text = Util.GetTimeStrMS(remain);
        }
    }

    /// <summary>
    /// The button shows only when an ad video can play and no reward was claimed today. The claim
    /// date is stored as a short date string under "HudVideoAdsDate" and compared by text with
    /// today's.
    /// </summary>
    void RefreshVideoAdsBtn() {
        if (GlobalVars.Ads.CanPlayVideo(string.Empty)) {
            if (!DB.HasKey("HudVideoAdsDate")) {
                m_videoBtn.gameObject.SetActive(true);
            }
            else {
                var lastDate = DB.GetString("HudVideoAdsDate");
                var curDate = Util.Now().ToShortDateString();
                m_videoBtn.gameObject.SetActive(curDate != lastDate);
            }
        }
        else {
            m_videoBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// This and the other HUD click handlers, apart from the test button, ignore clicks while a
    /// popup window is open.
    /// </summary>
    void OnMissionBtn() {
        if (CastleApplication.Singleton.mCurGameState.GetPopUpWindow() != null)
            return;
        CastleApplication.Singleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIMission>());
    }

    public void OnPlayBtn() {
        if (CastleApplication.Singleton.mCurGameState.GetPopUpWindow() != null)
            return;
        HudManager.Instance.HideAllItem();
        // The stage to play is always the next available one, copied to GlobalVars before the
        // stage info window opens.
        LocalUser.Current.CurStageNum = LocalUser.Current.StageAvailableCount;
        GlobalVars.CurStageNum = LocalUser.Current.CurStageNum;
        UIStageInfo.Show();
    }

    void OnAddHeartBtn() {
        if (CastleApplication.Singleton.mCurGameState.GetPopUpWindow() != null)
            return;
        // The hearts window opens only when hearts are below the maximum, with gotoGame cleared
        // first.
        if (HeartManager.HeartCount < HeartManager.MaxHeartCount) {
            UINoMoreHearts.gotoGame = false;
            CastleApplication.Singleton.mCurGameState.PopUpSubWindow(UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>());
        }
    }

    void OnAddCoinBtn() {
        if (CastleApplication.Singleton.mCurGameState.GetPopUpWindow() != null)
            return;
        // During challenge or normal game modes the store opens through GameState, otherwise
        // through LoginState.
        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal) {
            GameState.Instance.PopUpStoreUI();
        } else {
            LoginState.Instance.PopUpStoreUI();
        }
    }

    void OnSettingBtn() {
        if (CastleApplication.Singleton.mCurGameState.GetPopUpWindow() != null)
            return;
        CastleApplication.Singleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UISetting>());
    }

    void OnTestBtn() {
        var win = UIWindowManager.Singleton.GetUIWindow<UITest>();
        // Toggles the test window's visibility on each click.
        win.Visible = !win.Visible;
    }

    public Transform GetStarTrans() {
        return m_starImage.transform;
    }

    public void ShowReduceStarNum(int num)
    {
        // Changes only the label, not UserData.Star; the next RefreshMenu shows the stored value
        // again.
        m_starNum.text = ((SingletonClass<UserData>.Singleton.Star-num)).ToString();
    }


    public void PlayFlyEffect(HudFlyEffect effect, Transform from, int addnum, Action cb) {
        var cam = GlobalVars.cameraUI.GetComponent<Camera>();
        var fromPos = GameUtil.GetUIObjectScreenPos(from, cam);
        var count = 0;
        Animation target = null;
        var toPos = Vector2.zero;
        Action onFirstLanding = null;

        // Slot 0 is the flying sprite, 1 the trail particle, 2 the landing particle, 3 the launch
        // sound, 4 the landing sound and 5 the target's animation clip. Slots left null are
        // skipped by the overload.
        string[] flyArray = new string[6];
        switch (effect) {
            case HudFlyEffect.Coin:
                toPos = GameUtil.GetUIObjectScreenPos(m_coinImage.transform, cam);
                target = m_coinImage;
                flyArray[0] = "Coin";
                // The particle count is the square root of the amount, at least 1: 100 coins fly
                // as 10 particles, while 3 or 0 coins fly as 1.
                count = Math.Max((int)Mathf.Sqrt(addnum), 1);
                onFirstLanding = () => {
                    // The coins are credited when the first particle lands, not when this method
                    // is called.
                    PaymentManager.GetInstance().AddCoins(addnum, true);
                    this.RefreshMenu();
                    if (GameEnviroment.Instance.EnableGA) {
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", addnum, "Level", "Level");
                    }
                };
                flyArray[1] = "CoinsFly";
                flyArray[2] = "CoinsFall";
                flyArray[3] = "31CoinFly";
                flyArray[4] = "32CoinFlyEnd";
                flyArray[5] = "UIStarFall";
                break;
            case HudFlyEffect.Heart:
                // Hearts get no target and no first-landing action, so this case only animates;
                // the null slots keep the overload from touching the null target.
                toPos = GameUtil.GetUIObjectScreenPos(m_heartImage.transform, cam);
                flyArray[0] = m_heartImage.spriteName;
                count = addnum;
                break;
            case HudFlyEffect.Star:
                toPos = GameUtil.GetUIObjectScreenPos(m_starImage.transform, cam);
                target = m_starImage;
                flyArray[0] = "Star";
                count = addnum;
                onFirstLanding = () => {
                    SingletonClass<UserData>.Singleton.Star += addnum;
                    this.RefreshMenu();
                };
                flyArray[1] = "StarsFly";
                flyArray[2] = "StarsFall";
                flyArray[3] = "29StarFly";
                flyArray[4] = "30StarFlyEnd";
                flyArray[5] = "UIStarFall";
                break;
        }
        PlayFlyEffect(flyArray, target, fromPos, toPos, count, onFirstLanding, cb);
    }

    /// <summary>
    /// Particles fan out horizontally across a total of 30 px/s, signed by direction. With flyCount
    /// 10, stepX is 3, so particle i gains i*3 px/s. firstCb runs on the first landing, endCb once
    /// flyCount particles have landed, and the landing effects play for every particle.
    /// </summary>
    public void PlayFlyEffect(string[] spriteParam, Animation effectTarget, Vector2 frompos, Vector2 topos, int flyCount, Action firstCb, Action endCb) {
        float spreadX = 0;
        if (frompos.x > topos.x) { // 从右往左
            spreadX = -30;
        } else {
            spreadX = 30;
        }
        float stepX = spreadX / flyCount;
        var endCount = 0;
        if (!String.IsNullOrEmpty(spriteParam[3]))
            Util.PlaySound(spriteParam[3]);
        for (int i = 0; i < flyCount; i++) {
            // The base start speed comes from the attractor the manager returns and is mirrored
            // when flying leftward.
            var attr = SingletonClass<CastleFlyEffectManager>.Singleton.GetHudFlyAttractor();
            attr.attractor = topos;
            // Adds a random extra wait of 0 to 4 fifteenths of a second (the int Range excludes
            // 5), so particles do not all turn at once.
            attr.startAttractWaitTime += UnityEngine.Random.Range(0, 5) / 15f;
            if (frompos.x > topos.x) {
                attr.startSpeed = new Vector2(-attr.startSpeed.x, attr.startSpeed.y);
            }
            attr.startSpeed = attr.startSpeed + new Vector2(i * stepX, 0);
            FlyEffectManager.Singleton.AddFlyEffectWithAttractor(attr, EffectSprite.UIBoardSpriteOnUI, spriteParam[0], frompos,
            () => {
                if (endCount == 0) if (firstCb != null) firstCb();
                endCount++;
                if (endCount >= flyCount) if (endCb != null) endCb();
                if (!String.IsNullOrEmpty(spriteParam[2])) {
                    FlyEffectManager.Singleton.AddPartileWithScale(spriteParam[2], string.Empty, 0, 0, effectTarget.transform, 0f, 0, Vector3.one);
                }
                if (!String.IsNullOrEmpty(spriteParam[4]))
                    Util.PlaySound(spriteParam[4]);
                if (!String.IsNullOrEmpty(spriteParam[5])) {
                    // Rewinds and samples the clip so it restarts from its first frame even if it
                    // is already playing.
                    effectTarget[spriteParam[5]].time = 0;
                    effectTarget.Sample();
                    effectTarget.Play();
                }
            }
           );
            if (!String.IsNullOrEmpty(spriteParam[1]))
                FlyEffectManager.Singleton.AddFlyPartileWithAttractor(attr,
                spriteParam[1],
                frompos,
                null,
                FlyEffectManager.Singleton.overlayWindow.transform);
        }
    }

    private void OnVideoAdsBtn() {
        // The reward runs only in the completion callback given to ShowVideo. Storing today's
        // date, then calling RefreshVideoAdsBtn, hides the button for the rest of the day.
        GlobalVars.Ads.ShowVideo(() => {
            DB.SetString("HudVideoAdsDate", Util.Now().ToShortDateString());
            PaymentManager.GetInstance().AddCoins(50, true);
            if (GameEnviroment.Instance.EnableGA) {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", 50f, "Ads", "WatchVideoHud");
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Ads:WatchVideoHud");
            }
            this.RefreshMenu();
            this.RefreshVideoAdsBtn();
        }, string.Empty);
        // Music is stopped as the ad starts, and resumePlayMusic is set for the application to act
        // on.
        AudioController.StopMusic();
        GlobalVars.UseMusic = false;
        CastleApplication.Singleton.resumePlayMusic = true; // 继续播放背景音乐
    }
}
