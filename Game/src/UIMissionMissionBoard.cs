/*
 * Runs the mission board panel. It copies a hidden template into one row per current mission,
 * spaced 90 units apart. Each frame it moves the chapter progress bar toward its target. Mission
 * IDs finished elsewhere wait in the static finishedMissions list. After the show effect ends, one
 * queued ID gets its finish tweens: its row is removed and the rows below slide up.
 * CheckNewMission then adds rows for any new missions from CastleMissionManager, and IncProgress
 * animates the bar. An optional video-reward row sits below the last row, limited by a stored
 * daily count and a cooldown. The host must call Update every frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;

/// <summary>
/// 任务面板
/// </summary>
public class UIMissionMissionBoard {
    /// <summary>
    /// 已完成任务
    /// </summary>
    public static List<int> finishedMissions = new List<int>();
    // 没选对
    public static bool missionSelectWrong = false;
    /// <summary>
    /// 任务内容模型
    /// </summary>
    private Transform m_trans;
    private UILabel m_progressTxt;
    private UILabel m_chapterDescTxt;
    private UILabel m_chapter;
    /// <summary>
    /// 进度条
    /// </summary>
    private UISprite m_progress;
    /// <summary>
    /// 章节大图
    /// </summary>
    private UISprite m_chapterPhoto;
    /// <summary>
    /// 当前已有任务项
    /// </summary>
    private List<MissionItem> m_items = new List<MissionItem>();
    /// <summary>
    /// 当前任务列表
    /// </summary>
    private List<CastleMissionManager.Mission> m_currentMissions = new List<CastleMissionManager.Mission>();
    /// <summary>
    /// Video-reward row. Its y position always follows the number of mission rows.
    /// </summary>
    private AdsItem m_adsItem;
    /// <summary>
    /// 任务项模板
    /// </summary>
    private Transform m_item;
    /// <summary>
    /// Marker that is active only while m_currentMissions is empty; see _RefreshProgress.
    /// </summary>
    private Transform m_continue;

    /// <summary>
    /// 任务界面显示
    /// </summary>
    public bool Visible { get; private set; }
    /// <summary>
    /// Set to false while the star-spending animation runs so that no other row can be clicked. It
    /// becomes true again on Show or when FinishMission fails.
    /// </summary>
    public bool itemSelEnable = true;
    /// <summary>
    /// 当前进度条位置
    /// </summary>
    private float m_curProgress = 0f, m_nextProgress = 0f;

    /// <summary>
    /// UI camera. MissionItem uses it to turn icon positions into screen positions for the flying
    /// stars.
    /// </summary>
    Camera camera;
    /// <summary>
    /// Finds the child widgets by fixed paths under trans. The click handler for the ad row's watch
    /// button is attached here, so it is wired once per board.
    /// </summary>
    public UIMissionMissionBoard(Transform trans, Camera uiCamera) {
        camera = uiCamera;
        m_trans = trans;
        m_item = trans.FindChild("List/Item");
        m_progress = trans.FindChild<UISprite>("Progress");
        m_progressTxt = trans.FindChild<UILabel>("Progress/ProgressTxt");
        m_chapterDescTxt = trans.FindChild<UILabel>("ChapterDescTxt");
        m_chapter = trans.FindChild<UILabel>("ChapterTxt");
        m_chapterPhoto = trans.FindChild<UISprite>("Photo");
        m_continue = trans.FindChild("Continue");

        // The template is only ever copied and never shown. MissionItem.Refresh activates each
        // copy.
        m_item.gameObject.SetActive(false);

        m_adsItem = new AdsItem(this, trans.FindChild("List/AdItem"));
        m_adsItem.trans.gameObject.SetActive(false);
        Transform watchBtn = m_adsItem.trans.FindChild("WatchBtn");
        watchBtn.gameObject.AddChildComponentMouseClick(OnWatchVideo);
    }

    /// <summary>
    /// Moves the bar at 0.1 of a full fill per second, so going from 0.2 to 0.5 takes about 3
    /// seconds. The bar only animates upward.
    /// </summary>
    public void Update() {
        for (int i = 0; i < m_items.Count; i++) {
            m_items[i].Update();
        }
        if (m_curProgress < m_nextProgress) {
            m_curProgress += Time.deltaTime * 0.1f;
            // Overshooting lands just above the target: a target of 0.5 gives 0.501, so the check
            // above is false from then on and the bar stops.
            if (m_curProgress > m_nextProgress) m_curProgress = m_nextProgress + 0.001f;
            m_progress.fillAmount = m_curProgress;
        }
        if (m_adsItem.trans.gameObject.activeSelf)
            m_adsItem.Update();
    }

    /// <summary>
    /// Rows are rebuilt on a plain open, when there is no wrong answer and no queued ID. After a
    /// wrong answer the old rows stay. When IDs are queued, the old rows are kept so the finish
    /// animation can find them, unless m_currentMissions is empty, as it is after RefreshUI.
    /// </summary>
    public void Show() {
        if (!missionSelectWrong && finishedMissions.Count == 0)
            RefreshItems();
        // Cleared after the check, so a wrong answer skips only one rebuild.
        missionSelectWrong = false;
        if (finishedMissions.Count != 0 && m_currentMissions.Count == 0)
            RefreshItems();
        itemSelEnable = true;
        RefreshAdItem();
        // The ad row goes one slot below the last row: with 3 rows it sits at the template's y
        // minus 270.
        if (GlobalVars.Ads.CanPlayVideo())
            m_adsItem.trans.LocalPositionY(m_item.localPosition.y - 90 * m_items.Count);
        // The sprite name is built from the chapter number the manager reports.
        m_chapterPhoto.spriteName = "MissionChapter" + SingletonClass<CastleMissionManager>.Singleton.GetCurChapterAvailable();
    }

    /// <summary>
    /// 显示效果动画播放完毕
    /// </summary>
    public void OnShowEffectPlayOver() {
        // Finished missions are handled only after the show effect has ended.
        CheckFinishedMissionAnim();
    }

    /// <summary>
    /// 检查已完成任务
    /// </summary>
    private void CheckFinishedMissionAnim() {
        // Handles only the first queued ID on each call. If the queue is empty, it only checks for
        // new missions.
        if (finishedMissions.Count != 0) {
            int missionID = finishedMissions[0];
            // The ID is removed before the search, so an ID with no matching row is dropped
            // without an animation.
            finishedMissions.RemoveAt(0);
            for (int i = 0; i < m_currentMissions.Count; i++) {
                CastleMissionManager.Mission mission = m_currentMissions[i];
                if (mission.id == missionID) {
                    // play anim
                    PlayFinishAnim(i);
                    // The mission leaves m_currentMissions now, but its row stays in m_items until
                    // its scale tween ends. Index i therefore still points at that row inside
                    // PlayFinishAnim.
                    m_currentMissions.RemoveAt(i);
                    break;
                }
            }
        }
        else {
            CheckNewMission();
        }
    }

    /// <summary>
    /// 设置可见性
    /// </summary>
    public void SetActive(bool active) {
        m_trans.gameObject.SetActive(active);
        Visible = active;
    }

    /// <summary>
    /// 刷新（生成 ）所有任务项
    /// </summary>
    public void RefreshItems() {
        int i = 0;
        // Old rows are destroyed first so that repeated calls don't stack duplicate rows.
        for (i = 0; i < m_items.Count; i++) {
            GameObject.Destroy(m_items[i].trans.gameObject);
        }
        m_items.Clear();
        // The list is reloaded from the manager only when it is empty, so a non-empty list is kept
        // as it is. A null CurrentMissions leaves the list empty, which shows the Continue marker.
        if (m_currentMissions.Count == 0) {
            for (i = 0; SingletonClass<CastleMissionManager>.Singleton.CurrentMissions != null && i < SingletonClass<CastleMissionManager>.Singleton.CurrentMissions.Length; i++) {
                m_currentMissions.Add(SingletonClass<CastleMissionManager>.Singleton.CurrentMissions[i]);
            }
        }
        for (i = 0; i < m_currentMissions.Count; i++) {
            m_items.Add(new MissionItem(this, m_item, m_currentMissions[i]));
            // Rows step down 90 units per index: row 0 sits at the template's y, row 2 at y minus
            // 180.
            m_items[i].trans.LocalPositionY(m_item.localPosition.y - 90 * i);
        }
        RefreshProgress();
    }

    /// <summary>
    /// 刷新进度
    /// </summary>
    public void RefreshProgress() {
        float progress = SingletonClass<CastleMissionManager>.Singleton.ChapterProgress;
        m_progress.fillAmount = progress;
        // The target is set 0.001 above the current value, so Update nudges the bar only a hair
        // before it stops. No visible animation runs after a refresh.
        m_curProgress = progress;
        m_nextProgress = m_curProgress + 0.001f;
        _RefreshProgress(progress);
    }

    /// <summary>
    /// 增加进度(动画)
    /// </summary>
    public void IncProgress() {
        // The target comes from the manager. If it is lower than the current value, for example
        // 0.1 after 0.9, the bar jumps there at once, because Update only animates upward.
        m_nextProgress = SingletonClass<CastleMissionManager>.Singleton.ChapterProgress;
        if (m_nextProgress < m_curProgress) {
            m_curProgress = m_nextProgress;
            m_progress.fillAmount = m_nextProgress;
        }
        _RefreshProgress(m_nextProgress);
    }

    /// <summary>
    /// Updates only the text parts of the progress display. The fill amount is left to the callers
    /// and to Update.
    /// </summary>
    public void _RefreshProgress(float progress) {
        // 没有任务了，显示继续
        m_continue.gameObject.SetActive(m_currentMissions.Count == 0);
        // The percentage is truncated, not rounded: 0.456 shows as "45%".
        m_progressTxt.text = ((int)(progress * 100)).ToString() + "%";
        m_chapterDescTxt.text = Util.GetLocalizeReplaceKey("MissionChapterDesc" + SingletonClass<CastleMissionManager>.Singleton.GetCurChapterAvailable());
        m_chapter.text = string.Format(Localization.Get("Chapter"), SingletonClass<CastleMissionManager>.Singleton.GetCurChapterAvailable());
    }

    /// <summary>
    /// 播放完成动画
    /// </summary>
    private void PlayFinishAnim(int i) {
        // Hides the row's timer and button and plays its Finish tween. When that tween ends, the
        // row itself scales and the rows below slide up. When the scale ends, the row is
        // destroyed, new missions are added and the bar animates.
        m_items[i].time.gameObject.SetActive(false);
        Transform actionBtn = m_items[i].trans.FindChild("ActionBtn");
        TweenScale finish = m_items[i].trans.FindChild<TweenScale>("Finish");
        actionBtn.gameObject.SetActive(false);
        finish.gameObject.SetActive(true);
        finish.direction = AnimationOrTween.Direction.Forward;
        finish.ResetToBeginning();
        finish.PlayForward();
        // EventDelegate.Set replaces the handler list rather than adding to it, so tweens that are
        // replayed don't gather extra callbacks.
        EventDelegate.Set(finish.onFinished, () => {
            // 当前Item
            TweenScale scale = m_items[i].trans.GetComponent<TweenScale>();
            scale.direction = AnimationOrTween.Direction.Forward;
            scale.ResetToBeginning();
            scale.PlayForward();
            // 后面所有Item上移动
            for (int j = i + 1; j < m_items.Count; j++) {
                TweenPosition tp = m_items[j].tp;
                tp.from = m_items[j].trans.localPosition;
                tp.to = m_items[j - 1].trans.localPosition;
            }
            for (int j = i + 1; j < m_items.Count; j++) {
                TweenPosition tp = m_items[j].tp;
                tp.ResetToBeginning();
                tp.PlayForward();
            }
            // m_items still counts the finishing row here. CheckNewMission moves the ad row again
            // after that row is removed.
            AdItemAnim();
            EventDelegate.Set(scale.onFinished, () => {
                // 销毁当前Item
                GameObject.Destroy(m_items[i].trans.gameObject);
                m_items.RemoveAt(i);
                // 产生新任务
                CheckNewMission();
                // 播放进度加成动画
                IncProgress();
            });
        });
    }

    /// <summary>
    /// Adds a row for each manager mission whose ID isn't already on the board, each appended below
    /// the others. No rows are removed here, and a null mission array leaves the board as it is.
    /// </summary>
    private void CheckNewMission() {
        // 产生新任务
        HashSet<int> ids = new HashSet<int>();
        for (int i = 0; i < m_currentMissions.Count; i++) {
            ids.Add(m_currentMissions[i].id);
        }
        CastleMissionManager.Mission[] missions = SingletonClass<CastleMissionManager>.Singleton.CurrentMissions;
        if (missions == null) {
            return;
        }
        for (int i = 0; i < missions.Length; i++) {
            if (!ids.Contains(missions[i].id)) {
                m_currentMissions.Add(missions[i]);
                MissionItem item = new MissionItem(this, m_item, missions[i]);
                m_items.Add(item);
                // A new row goes in the last slot: if 2 rows already exist, it lands at the
                // template's y minus 180.
                item.trans.LocalPositionY(m_item.localPosition.y - 90 * (m_items.Count - 1));
            }
        }
        AdItemAnim();
    }

    /// <summary>
    /// 刷新界面使 MissionBoard面板动画重播
    /// </summary>
    public void RefreshUI() {
        // Clears the rows, the mission list and the shared finished queue. The next Show then
        // rebuilds everything, and pending finish animations are dropped.
        for (int i = 0; i < m_items.Count; i++) {
            GameObject.Destroy(m_items[i].trans.gameObject);
        }
        m_items.Clear();
        m_currentMissions.Clear();
        finishedMissions.Clear();
    }

    /// <summary>
    /// Slides the ad row from where it is now to one slot below the last mission row. Does nothing
    /// while the ad row is hidden.
    /// </summary>
    private void AdItemAnim() {
        if (m_adsItem.trans.gameObject.activeSelf) {
            m_adsItem.tp.from = m_adsItem.trans.localPosition;
            m_adsItem.tp.to = new Vector3(m_adsItem.trans.localPosition.x, m_item.localPosition.y - 90 * m_items.Count);
            m_adsItem.tp.ResetToBeginning();
            m_adsItem.tp.PlayForward();
        }
    }

    /// <summary>
    /// The ad row is hidden when no video can play, on chapter 1 with major progress 1, or after 5
    /// views on the same date. A stored date from another day clears both the count and the date.
    /// If a cooldown end time is stored, the row may show a countdown.
    /// </summary>
    private void RefreshAdItem() {
        if (!GlobalVars.Ads.CanPlayVideo()) {
            m_adsItem.trans.gameObject.SetActive(false);
            return;
        }
        if (SingletonClass<CastleMissionManager>.Singleton.CurrentChapter == 1 && SingletonClass<CastleMissionManager>.Singleton.MajorProgress == 1) {
            m_adsItem.trans.gameObject.SetActive(false);
            return;
        }
        if (DB.HasKey("WatchVideoDate")) {
            // Dates are compared as short-date strings, so the daily limit resets whenever that
            // string changes.
            string date = Util.Now().ToShortDateString();
            if (date == DB.GetString("WatchVideoDate")) {
                int watchCount = DB.GetInt("WatchVideoCount");
                if (watchCount >= 5) {
                    m_adsItem.trans.gameObject.SetActive(false);
                    return;
                }
            }
            else {
                DB.DeleteKey("WatchVideoCount");
                DB.DeleteKey("WatchVideoDate");
            }
        }
        m_adsItem.trans.gameObject.SetActive(true);
        if (DB.HasKey("WatchVideoTime")) {
            // This is the cooldown end time that OnWatchVideo wrote. If it is already past,
            // ShowUncount leaves the button enabled.
            m_adsItem.watchVideoTime = DateTime.Parse(DB.GetString("WatchVideoTime"));
            m_adsItem.ShowUncount(true);
        }
        else
            m_adsItem.ShowUncount(false);
    }

    /// <summary>
    /// Writes the date and the incremented count before the video starts. It sets the cooldown end
    /// to 30 minutes ahead, so RefreshAdItem at once shows the countdown, or hides the row after
    /// the fifth view. Music stops and is flagged to resume later.
    /// </summary>
    private void OnWatchVideo() {
        DB.SetString("WatchVideoDate", Util.Now().ToShortDateString());
        int watchCount = DB.GetInt("WatchVideoCount");
        DB.SetInt("WatchVideoCount", ++watchCount);
        DB.SetString("WatchVideoTime", Util.Now().AddMinutes(30).ToString());
        RefreshAdItem();
        // WatchVideoEnd is the callback that grants the reward when the video ends.
        GlobalVars.Ads.ShowVideo(WatchVideoEnd, string.Empty);
        AudioController.StopMusic();
        GlobalVars.UseMusic = false;
        CastleApplication.Singleton.resumePlayMusic = true;
    }

    private void WatchVideoEnd() {
        // Grants the configured coin reward and refreshes the HUD. When analytics are enabled, it
        // also logs a GameAnalytics resource event and a design event for the same amount.
        PaymentManager.GetInstance().AddCoins(CustomConfig.WatchVideoCoin);
        SingletonClass<HudManager>.Instance.RefreshMenu();
        if (GameEnviroment.Instance.EnableGA) {
            GA_Wrapper.AddResourceEvent(GAResourceFlowType.Source, "Coins", CustomConfig.WatchVideoCoin, "Ads", "WatchVideo");
            GA_Wrapper.AddDesignEvent("Ads:WatchVideo");
        }
    }

    
    /// <summary>
    /// 任务Item
    /// </summary>
    class MissionItem {
        /// <summary>
        /// Copy of the template owned by this row. The board destroys it when the row is removed.
        /// </summary>
        public Transform trans;
        public UIButton actionBtn;
        /// <summary>
        /// Position tween that the board uses to slide this row up after a row above it finishes.
        /// </summary>
        public TweenPosition tp;
        /// <summary>
        /// 任务图标
        /// </summary>
        private UISprite missionIcon;
        /// <summary>
        /// 星星或金币图标
        /// </summary>
        private UISprite typeIcon;
        /// <summary>
        /// action sits beside the type icon and number, while action2 is used when the icon and
        /// number are hidden.
        /// </summary>
        private UILabel action;
        private UILabel action2;
        /// <summary>
        /// 任务描述
        /// </summary>
        private UILabel desc;
        /// <summary>
        /// 星星数目
        /// </summary>
        private UILabel num;
        /// <summary>
        /// 星星闪亮效果
        /// </summary>
        private ParticleLoader starEffect;

        /// <summary>
        /// Public so that the board can hide the timer when the finish animation starts.
        /// </summary>
        public UILabel time;
        private CastleMissionManager.Mission m_missionData;
        /// <summary>
        /// Set only for a mission that was unlocking when the row was built. Update rewrites the
        /// timer only in that case.
        /// </summary>
        private bool m_isTime;
        private UIMissionMissionBoard m_missionBoard;

        /// <summary>
        /// Copies the template under the template's own parent, so each row is a sibling of it.
        /// Then it binds the widgets and fills them from data.
        /// </summary>
        public MissionItem(UIMissionMissionBoard missionBoard,Transform template, CastleMissionManager.Mission data) {
            m_missionBoard = missionBoard;
            trans = Util.CopyObject(template.gameObject, template.parent).transform;
            m_missionData = data;
            Init();
            Refresh();
        }

        /// <summary>
        /// The click handler is attached once per copy, right after the star effect is loaded.
        /// </summary>
        private void Init() {
            tp = trans.GetComponent<TweenPosition>();
            actionBtn = trans.FindChild<UIButton>("ActionBtn");
            missionIcon = trans.FindChild<UISprite>("Icon");
            typeIcon = trans.FindChild<UISprite>("ActionBtn/TypeIcon");
            action = trans.FindChild<UILabel>("ActionBtn/ActionTxt");
            action2 = trans.FindChild<UILabel>("ActionBtn/ActionTxt2");
            desc = trans.FindChild<UILabel>("DescTxt");
            num = trans.FindChild<UILabel>("ActionBtn/NumTxt");
            time = trans.FindChild<UILabel>("Time");
            starEffect = trans.FindChild<ParticleLoader>("ActionBtn/StarEffect");
            starEffect.Load();
            actionBtn.gameObject.AddChildComponentMouseClick(SelectItem);
        }

        private void Refresh() {
            // The key uses the chapter and the ID split into hundreds and remainder: chapter 2
            // with ID 305 gives "MissionDesc2-3-5".
            string descKey = string.Format("MissionDesc{0}-{1}-{2}", m_missionData.chapter, m_missionData.id / 100, m_missionData.id % 100);
            missionIcon.spriteName = "MissionIcon_" + m_missionData.icon;
            this.desc.text = Util.GetLocalizeReplaceKey(descKey);
            num.text = m_missionData.star.ToString();
            time.gameObject.SetActive(false);
            typeIcon.gameObject.SetActive(true);
            num.gameObject.SetActive(true);
            action.text = string.Empty;
            action2.text = string.Empty;

            // 开始时限任务
            if (SingletonClass<CastleMissionManager>.Singleton.IsMissionUnlocking(m_missionData.id)) {
                // While the mission is unlocking, the button offers to finish it now for
                // clearCDGold coins, and the timer counts down.
                time.gameObject.SetActive(true);
                m_isTime = true;
                // Called at once so the timer has text before the first frame.
                Update();
                action.text = Localization.Get("Finish");
                typeIcon.spriteName = "Coin";
                num.text = m_missionData.clearCDGold.ToString();
            }
            // 时限任务已完成
            else if (SingletonClass<CastleMissionManager>.Singleton.IsMissionUnlocked(m_missionData.id)) {
                // Once unlocking is done, the button shows only a centred Finish label.
                typeIcon.gameObject.SetActive(false);
                num.gameObject.SetActive(false);
                action2.text = Localization.Get("Finish");
            }
            // 记忆任务
            else if (m_missionData.type == CastleMissionManager.MissionType.Memory) {
                typeIcon.gameObject.SetActive(false);
                num.gameObject.SetActive(false);
                action2.text = Localization.Get("recall");
            }
            else {
                // 有CD时间
                if (m_missionData.cd > 0) {
                    // The timer shows the mission's full cooldown length, not a countdown.
                    time.gameObject.SetActive(true);
                    time.text = Util.GetTimeStrHMS(m_missionData.cd);
                }
                // Zero-star missions show only the centred label; otherwise the star cost appears
                // beside the text.
                if (m_missionData.star == 0) {
                    action2.text = Localization.Get("Action");
                    typeIcon.gameObject.SetActive(false);
                    num.gameObject.SetActive(false);
                }
                else {
                    action.text = Localization.Get("Action");
                    typeIcon.spriteName = "Star";
                    num.text = m_missionData.star.ToString();
                }
            }
            // Activated last, because the template it was copied from is hidden.
            trans.gameObject.SetActive(true);
            starEffect.gameObject.SetActive(false);
            actionBtn.isEnabled = true;
        }

        /// <summary>
        /// Click handler. Checks in this order: unlocked (finish), unlocking (pay coins or open the
        /// store), fast-story skip, selection (needs enough stars, then opens UIMissionSelect),
        /// memory, and otherwise a dispatch mission.
        /// </summary>
        private void SelectItem() {
            if (!m_missionBoard.itemSelEnable) return;
            Util.PlaySound("Button");
            // 已完成时限任务
            if (SingletonClass<CastleMissionManager>.Singleton.IsMissionUnlocked(m_missionData.id)) {
                FinishTimedMission();
            }
            // 正在完成时限任务
            else if (SingletonClass<CastleMissionManager>.Singleton.IsMissionUnlocking(m_missionData.id)) {
                if (PaymentManager.GetInstance().ConsumeCoins(m_missionData.clearCDGold))
                    FinishTimedMission();
                else
                    UIStore.Show("FinishTimeMission");
            }
            else if (SingletonClass<StoryManager>.Singleton.FastStory) {
                _SelectItem();
            }
            // 选择型任务
            else if (m_missionData.type == CastleMissionManager.MissionType.Selection) {
                if (SingletonClass<UserData>.Singleton.Star < m_missionData.star) {
                    // 体力不足
                    LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UINoMoreStar>());
                }
                else
                    UIMissionSelect.Show(m_missionData);
            }
            // 记忆任务
            else if (m_missionData.type == CastleMissionManager.MissionType.Memory) {
                UIWindowManager.Singleton.GetUIWindow<UIMission>().OpenMemoryBoard(m_missionData);
            }
            //  派发任务
            else {
                // Entered when the player has at least the star cost. If not, _SelectItem runs
                // directly and the result of FinishMission decides what happens.
                if ((SingletonClass<CastleMissionManager>.Singleton.IsMissionUnlocking(m_missionData.id) ||
                    SingletonClass<CastleMissionManager>.Singleton.IsMissionUnlocked(m_missionData.id))
                    || SingletonClass<UserData>.Singleton.Star >= m_missionData.star) {
                    if (m_missionData.star == 0) {
                        _SelectItem();
                        return;
                    }

                    // Disables the mission windows, shows the star cost being taken on the HUD and
                    // blocks other row clicks until _SelectItem runs.
                    UIWindowManager.Singleton.GetUIWindow<UIMission>().DisableAll();
                    SingletonClass<HudManager>.Instance.ShowReduceStarNum(m_missionData.star);

                    Vector2 startPos = GameUtil.GetUIObjectScreenPos(SingletonClass<HudManager>.Instance.GetStarTrans(), m_missionBoard.camera);
                    Vector2 destPos = GameUtil.GetUIObjectScreenPos(typeIcon.transform, m_missionBoard.camera);

                    m_missionBoard.itemSelEnable = false;
                    // One flying star per star of cost. Star i gets i*0.1 s added to its start
                    // wait and 10*i added to its x start speed, so star 2 waits 0.2 s longer.
                    for (int i = 0; i < m_missionData.star; i++) {
                        FlyAttractor attractor = SingletonClass<CastleFlyEffectManager>.Singleton.GetMissionStarAttractor();
                        attractor.startAttractWaitTime += i * 0.1f;
                        attractor.startSpeed -= new Vector2(-10 * i, 0);
                        attractor.attractor = destPos;
                        // A copy of i for the closure. Only the last star to land schedules
                        // _SelectItem, 1.2 s later.
                        int starIndex = i;
                        Util.PlaySound("29StarFly");
                        FlyEffectData data = FlyEffectManager.Singleton.AddFlyEffectWithAttractorReverse(attractor, EffectSprite.UIBoardSpriteOnUI, "Star", startPos, () => {
                            if (starIndex == m_missionData.star - 1) {
                                Timer.AddDelayFunc(1.2f, _SelectItem);
                            }
                            SingletonClass<CastleFlyEffectManager>.Singleton.AddPartileNoBuffer("StarsFall", 0, 0, typeIcon.transform);
                            Util.PlaySound("30StarFlyEnd");
                        }, false);
                        FlyEffectManager.Singleton.AddFlyPartileWithAttractorReverse(attractor, "StarsFly", startPos, null);
                        // Each star sprite scales from full size down to the icon's scale as it
                        // fades in flight.
                        TweenScale scale = data.sprite.gameObject.GetComponent<TweenScale>();
                        scale.from = Vector3.one;
                        scale.to = typeIcon.transform.localScale;
                        scale.ResetToBeginning();
                        scale.PlayForward();
                        TweenAlpha alpha = data.sprite.gameObject.GetComponent<TweenAlpha>();
                        alpha.ResetToBeginning();
                        alpha.PlayForward();

                    }
                }
                else
                    _SelectItem();
            }
        }
        /// <summary>
        /// Finishes the mission through the manager. On success, missions with no cooldown are
        /// queued for the finish animation, and timed missions stay on the board. On failure, the
        /// no-stars window opens and row clicks are allowed again.
        /// </summary>
        private void _SelectItem() {
            starEffect.gameObject.SetActive(false);

            if (SingletonClass<CastleMissionManager>.Singleton.FinishMission(m_missionData.id)) {
                // 非时限任务
                if (m_missionData.cd == 0) {
                    finishedMissions.Add(m_missionData.id);
                }
                LoginState.Instance.ClosePopUpWindow();
            }
            else {
                LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UINoMoreStar>());
                m_missionBoard.itemSelEnable = true;
            }
        }

        /// <summary>
        /// 完成时限任务
        /// </summary>
        private void FinishTimedMission() {
            // The ID is queued in either case. On success, the building unlock completes and the
            // popup closes. Otherwise the board starts its finish animation at once.
            if (SingletonClass<CastleMissionManager>.Singleton.FinishTimedMission(m_missionData.id)) {
                SingletonClass<BuildingManager>.Singleton.FinishUnlockingBuilding(m_missionData.chapter, m_missionData.id);
                SingletonClass<HudManager>.Instance.RefreshMenu();
                finishedMissions.Add(m_missionData.id);
                LoginState.Instance.ClosePopUpWindow();
            }
            else {
                SingletonClass<HudManager>.Instance.RefreshMenu();
                finishedMissions.Add(m_missionData.id);
                m_missionBoard.CheckFinishedMissionAnim();
            }
        }

        /// <summary>
        /// 更新时间（时限任务用）
        /// </summary>
        public void Update() {
            // Rewrites the timer only for unlocking rows, using the manager's remaining-time text.
            if (m_isTime) {
                time.text = SingletonClass<CastleMissionManager>.Singleton.GetUnlokingTimeStr(m_missionData.id);
            }
        }
    }

    /// <summary>
    /// Wraps the ad row. It shows either the reward text with the button enabled, or an mm:ss
    /// countdown to watchVideoTime with the button disabled.
    /// </summary>
    class AdsItem {
        public Transform trans;
        public UIButton watchBtn;
        public TweenPosition tp;
        /// <summary>
        /// Cooldown end time, loaded by the board from the stored value.
        /// </summary>
        public DateTime watchVideoTime;

        private UIMissionMissionBoard m_missionBoard;
        private UILabel time;
        private UILabel freeRewardDesc;
        private bool isShowUncount;

        public AdsItem(UIMissionMissionBoard missionBoard, Transform itemTrans) {
            m_missionBoard = missionBoard;
            trans = itemTrans;
            tp = trans.GetComponent<TweenPosition>();
            time = trans.FindChild<UILabel>("Time");
            freeRewardDesc = trans.FindChild<UILabel>("FreeRewadDesc");
            watchBtn = trans.FindChild<UIButton>("WatchBtn");
        }

        /// <summary>
        /// First resets the row to its available state. If asked to check and the end time is still
        /// ahead, it switches to the countdown and fills the text at once.
        /// </summary>
        public void ShowUncount(bool checkCooldown) {
            isShowUncount = false;
            time.gameObject.SetActive(false);
            freeRewardDesc.gameObject.SetActive(true);
            watchBtn.isEnabled = true;
            if (checkCooldown) {
                if ((watchVideoTime - Util.Now()).TotalSeconds > 0) {
                    time.gameObject.SetActive(true);
                    freeRewardDesc.gameObject.SetActive(false);
                    watchBtn.isEnabled = false;
                    isShowUncount = true;
                    Update();
                }
            }
        }

        public void Update() {
            if (isShowUncount) {
                TimeSpan remaining = watchVideoTime - Util.Now();
                if (remaining.TotalSeconds > 0) {
                    // 12 minutes 5 seconds left shows as "12:05". Whole hours are not shown.
                    time.text = string.Format("{0:D2}:{1:D2}", remaining.Minutes, remaining.Seconds);
                }
                else
                    ShowUncount(false);
            }
        }
    }
}
