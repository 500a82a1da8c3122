/*
 * Runs the in-game heads-up display on the left of the game camera: moves left, level, collect
 * targets, the circular energy meter, the hammer item and the collected-gold counter. Reset(seed)
 * prepares each round, and InitTargets picks the target layout that matches how many targets the
 * stage has. GameLogic values are pushed into the display through OnChangeStep,
 * CollectFlyToDestination, AddCollectGold and the public currentEnergy field. OnUpdate moves the
 * displayed energy toward currentEnergy by one point per frame. Using the hammer takes three
 * steps: OnBombBtn enters a darkened "using item" state, SelectTarget applies the hammer after 0.5
 * seconds, and HideUseItemState leaves that state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGameHead : UIWindow
{
    private Transform[] m_collectTrans = new Transform[4];
    /// <summary>
    /// Layout i holds i+1 target slots. m_curTargets and m_curCollectAnim point at the row for the
    /// current target count.
    /// </summary>
    private Transform[][] m_collects = new Transform[4][];
    private Animation[][] m_collectAnim = new Animation[4][];
    /// <summary>
    /// Holds every UITweener under CollectGold, gathered recursively, so all of them replay
    /// together on each gold gain.
    /// </summary>
    private List<UITweener> m_collectGoldAnim = new List<UITweener>();
    private Transform m_bgTrans;
    private Transform[] m_curTargets;
    private Animation[] m_curCollectAnim;
    private Transform m_collectGoldTrans;
    private Transform m_bombPlus;
    private UISprite m_engergyProgress;
    private UILabel m_moveStepNum;
    private UILabel m_moveStepNum2;
    private UILabel m_levelTxt;
    private UILabel m_bombNum;
    private UILabel m_collectGoldTxt;
    private UILabel m_seed;
    private Animator m_energyAni;
    private Animation m_moveStepAni;
    private Transform m_itemBoard;
    private Transform m_energyFront;
    private Transform m_energyStart;
    private Animation m_collectBoardAnim;
    private TweenAlpha m_dark;
    private ParticleSystem m_itemEffect;

    private int m_bgHeight;
    /// <summary>
    /// The displayed energy value; it trails currentEnergy and catches up in OnUpdate.
    /// </summary>
    private int m_showingEnergy = 0;
    private int m_collectTotal;
    public int currentEnergy = 0;
    private int m_collectGold = 0;
    /// <summary>
    /// Blocks a second hammer from being used during the 0.5-second delay in SelectTarget.
    /// </summary>
    private bool m_isItemUsed = false;

    public UIGameHead()
        : base("UIGameHead")
    {
    }

    public override UIWindowManager.Anchor GetDefaultAnchor()
    {
        return UIWindowManager.Anchor.Left;
    }

    public override UIWindow.WindowCamera GetDefaultCamera()
    {
        return UIWindow.WindowCamera.GameCamera;
    }

    public override void OnCreate()
    {
        base.OnCreate();

        m_bgTrans = GetChildComponent<Transform>("BG");

        m_engergyProgress = GetChildComponent<UISprite>("EnergyProgress");

        m_moveStepNum = GetChildComponent<UILabel>("MoveStep");

        m_levelTxt = GetChildComponent<UILabel>("LevelTxt");

        m_bombNum = GetChildComponent<UILabel>("BombNum");

        m_seed = GetChildComponent<UILabel>("SeedTxt");

        m_energyAni = GetChildComponent<Animator>("EnergyItemGroup");

        m_bombPlus = GetChildComponent<Transform>("BombPlus");

        m_itemBoard = GetChildComponent<Transform>("ItemBoard");

        m_energyFront = GetChildComponent<Transform>("EnergyBoard/EnergyItemGroup/EnergyBgGroup/EnergyFront");

        m_energyStart = GetChildComponent<Transform>("EnergyBoard/EnergyItemGroup/EnergyBgGroup/EnergyProgressStart");

        m_dark = GetChildComponent<TweenAlpha>("InfoBoard/Dark");

        m_itemEffect = GetChildComponent<ParticleSystem>("InfoBoard/ItemEffect");

        //MovesWarning Ani
        m_moveStepAni = m_moveStepNum.GetComponent<Animation>();
        //Ani level2 title
        m_moveStepNum2 = m_moveStepNum.transform.GetChild(0).GetComponent<UILabel>();

        Transform collectBoard = GetChildComponent<Transform>("CollectBoard");

        m_collectBoardAnim = collectBoard.GetComponent<Animation>();

        m_collectGoldTrans = collectBoard.transform.FindChild("CollectGold");

        m_collectGoldTxt = m_collectGoldTrans.FindChild<UILabel>("Num/CollectNum");

        // Builds the triangular slot tables. Each slot's "CollectImg" animation stays disabled
        // until a collect reaches it.
        for (int i = 0; i < 4; i++)
        {
            m_collectTrans[i] = collectBoard.FindChild("TargetObjs/Collect" + (i + 1));

            m_collects[i] = new Transform[i + 1];
            m_collectAnim[i] = new Animation[i + 1];
            for (int j = 0; j < m_collects[i].Length; j++)
            {
                m_collects[i][j] = m_collectTrans[i].GetChild(j);
                m_collectAnim[i][j] = m_collects[i][j].FindChild<Animation>("CollectImg");
                m_collectAnim[i][j].enabled = false;
            }
        }

        AddChildComponentMouseClick("BombBtn", OnBombBtn);

        // Starts at the CollectGold transform itself, so its own tweener is included as well as
        // its children's.
        LoadCollectGoldAnim(m_collectGoldTrans);

        // The seed label is set in Reset but stays hidden.
        m_seed.gameObject.SetActive(false);
    }

    public override void OnShow()
    {
        base.OnShow();

        m_levelTxt.text = string.Format(Localization.Get("UILevel"), GlobalVars.CurStageNum);

        RefreshItemNum();

        // Clears the hammer lock in case the window was hidden during the delay.
        m_isItemUsed = false;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // The display advances one point per frame: going from 0 to 30 takes 30 frames. If
        // currentEnergy is lowered below the displayed value, nothing changes until ForceSetEnergy
        // is called.
        if (m_showingEnergy < currentEnergy)
        {
            m_showingEnergy++;

             RefreshEnergy();
        }
    }

    private void LoadCollectGoldAnim(Transform trans)
    {
        // Each tweener found is disabled so it does not play when the window is created;
        // AddCollectGold plays them later.
        var tween = trans.GetComponent<UITweener>();
        if (tween != null)
        {
            m_collectGoldAnim.Add(tween);
            tween.enabled = false;
        }
        for (int i = 0; i < trans.childCount; i++)
        {
            LoadCollectGoldAnim(trans.GetChild(i));
        }
    }

    public void RefreshItemNum()
    {
        GameUserItemManager.GameUserItem item = GameUserItemManager.Instance.GetItem(PurchasedItem.ItemInGame_Hammer);
        // With hammers in stock the count is shown; with none, the plus sign is shown instead.
        m_bombNum.gameObject.SetActive(item.Count > 0);
        m_bombPlus.gameObject.SetActive(item.Count <= 0);

        if (item.Count > 0)
        {
            m_bombNum.text = item.Count.ToString();
        }
    }

    public void CollectFlyToDestination(int collectindex, string spriteName)
    {
        // While the display is hidden, incoming collects are ignored entirely, so no finish mark,
        // pulse or count refresh happens.
        if (!Visible)
        {
            return;
        }

        CollectData cd = GameLogic.Singleton.PlayingStageData.CollectTargets[collectindex];

        //飞行物体消失时添加目标完成标记
        if (cd.UICount >= GlobalVars.CurStageData.CollectTargets[collectindex].CollectCount)
        {
            m_curTargets[collectindex].FindChild("Finish").gameObject.SetActive(true);
        }

        // Rewinding "UIStarFall" to time 0 and sampling it restarts the pulse even if it is
        // already playing.
        m_curCollectAnim[collectindex].enabled = true;
        m_curCollectAnim[collectindex].Play("UIStarFall");
        m_curCollectAnim[collectindex]["UIStarFall"].time = 0f;
        m_curCollectAnim[collectindex].Sample();

        Refresh();
    }

    /// <summary>
    /// Builds the target display from PlayingStageData. The layout is index count-1, so 2 targets
    /// uses layout 1, and up to 4 targets are supported. Each slot's icon is set and its finish
    /// mark is cleared.
    /// </summary>
    private void InitTargets()
    {
        List<CollectData> targets = new List<CollectData>();
        for (int i = 0; i < GameLogic.Singleton.PlayingStageData.CollectTargets.Count; i++)
        {
            targets.Add(GameLogic.Singleton.PlayingStageData.CollectTargets[i]);
        }


        m_collectTotal = targets.Count;

        for (int i = 0; i < m_collectTrans.Length; i++)
        {
            m_collectTrans[i].gameObject.SetActive(false);
        }
        // With no targets, m_curTargets and m_curCollectAnim are not reassigned; Refresh checks
        // for this case before using them.
        if (m_collectTotal == 0)
        {
            return;
        }

        m_collectTrans[m_collectTotal - 1].gameObject.SetActive(true);
        m_curTargets = m_collects[m_collectTotal - 1];
        m_curCollectAnim = m_collectAnim[m_collectTotal - 1];

        for (int i = 0; i < targets.Count; i++)
        {
            SetCollectTargetInfo(m_curTargets[i], targets[i]);
        }

        // removedTargets and the trimmed targets list are local and are not used after this method
        // returns.
        List<CollectData> removedTargets = new List<CollectData>();
        if (GameLogic.Singleton.PlayingStageData.GetStageType() == StageType.Normal)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].State == CollectState.Collected)
                    removedTargets.Add(targets[i]);
            }
            for (int i = targets.Count - 1; i >= 0; i--)
            {
                if (targets[i].State == CollectState.Collected)
                    targets.RemoveAt(i);
            }

        }
        else
        {
            for (int i = 0; i < targets.Count; i++)
            {
                removedTargets.Add(targets[i]);
            }
            targets.Clear();

        }
    }

    private void SetCollectTargetInfo(Transform trans, CollectData collectData)
    {
        UISprite img = trans.FindChild<UISprite>("CollectImg");
        // The icon comes from the target's block color; the finish mark is hidden until
        // CollectFlyToDestination sets it.
        img.spriteName = GameUtil.GetCollectIconSpriteName(collectData.BlockColor);

        trans.FindChild("Finish").gameObject.SetActive(false);
    }

    /// <summary>
    /// Prepares the display for a new round. It hides the energy front and start markers, resets
    /// the collect board animation and the gold counter to the base pass gold, and rebuilds the
    /// targets. It also zeroes the energy, clears the darkening overlay and particles, and stores
    /// the seed text.
    /// </summary>
    public void Reset(int seed)
    {
        m_energyFront.gameObject.SetActive(false);
        m_energyStart.gameObject.SetActive(false);

        m_collectBoardAnim.Play("Target2Coin");

        m_collectGold = CustomConfig.LevelPassBaseGold;
        m_collectGoldTxt.text = m_collectGold.ToString();

        InitTargets();        
        // With energy 0, RefreshEnergy leaves the front and start markers hidden and sets the fill
        // to 0.
        ForceSetEnergy(0);

        m_dark.ResetToBeginning();
        m_dark.enabled = false;
        m_dark.GetComponent<UISprite>().color = new Color(0, 0, 0, 0);

        var emission = m_itemEffect.emission;
        emission.enabled = false;
        m_seed.text = seed.ToString();
    }

    #region -- Classic function --

    /// <summary>
    /// 刷新界面
    /// </summary>
    public void Refresh()
    {
        // Returning early when there are no targets avoids using m_curTargets, which InitTargets
        // leaves unset or stale in that case.
        if(GlobalVars.CurStageData.CollectTargets.Count == 0)
            return;
        
        //StageType
        StageType stageType = GameLogic.Singleton.PlayingStageData.GetStageType();

        // Counts are only shown for normal (collecting) stages; other stage types leave the labels
        // unchanged.
        if(stageType == StageType.Normal)
        {
            for(int i = 0; i < m_curTargets.Length; i++)
            {
                UILabel collected = m_curTargets[i].transform.FindChild<UILabel>("CollectNum");
                UILabel collectTotal = m_curTargets[i].transform.FindChild<UILabel>("CollectTotal");
                // Position i is read from both the live stage data and the configured stage data.
                collected.text = GameLogic.Singleton.PlayingStageData.CollectTargets[i].UICount.ToString();
                collectTotal.text = GlobalVars.CurStageData.CollectTargets[i].CollectCount.ToString();
            }
        }
    }

    /// <summary>
    /// 如果CollectTargetState为Collecting则可以收集
    /// </summary>
    public bool CanCollect(int index)
    {
        List<CollectData> targets = GameLogic.Singleton.PlayingStageData.CollectTargets;

        // The index must be a valid position in the live target list.
        return targets[index].State == CollectState.Collecting;
    }

    public Transform GetCollectTrans(int index)
    {
        return m_curTargets[index].transform.FindChild("CollectImg");
    }

    /// <summary>
    /// 获取金币飞行的目标
    /// </summary>
    /// <returns>The collect gold trans.</returns>
    public Transform GetCollectGoldTrans()
    {
        return m_collectGoldTrans;
    }

    public Transform GetBossTrans()
    {
        return m_bgTrans;
    }

    public Transform GetBossSkillTrans()
    {
        return null;
    }

    public Transform GetPetCollectImgTrans(TBlockColor color)
    {
        return null;
    }

    // 直接设置
    public void ForceSetEnergy(int energy)
    {
        // Both the target and displayed values are set, so the meter jumps without the per-frame
        // catch-up.
        currentEnergy = energy;
        m_showingEnergy = energy;
        RefreshEnergy();
    }

    #endregion

    #region -- effect function --

    public void RefreshEnergy()
    {
        // The front and start markers appear once energy is nonzero; only Reset hides them again.
        if (currentEnergy != 0)
        {
            if (!m_energyFront.gameObject.activeSelf)
            {
                m_energyFront.gameObject.SetActive(true);
            }
            if (!m_energyStart.gameObject.activeSelf)
            {
                m_energyStart.gameObject.SetActive(true);
            }
        }

        // Energy runs on a 0 to 100 scale: 45 gives a fill of 0.45 and a rotation of 162 degrees,
        // and anything above 100 is clamped to a full circle.
        float fillValue = (float)m_showingEnergy / 100f;
        if (fillValue > 1)
        {
            fillValue = 1f;
        }
        m_engergyProgress.fillAmount = fillValue;
        float polorAngle = 360 * fillValue;
        m_energyFront.localRotation = Quaternion.Euler(0, 0, polorAngle);
    }

    public void OnChangeStep(int curStep)
    {
        m_moveStepNum.text = curStep.ToString();
        // At 5 moves or fewer during play, the warning clip runs and a second label mirrors the
        // count. Otherwise the clip is frozen at its first frame and that label is hidden.
        if(curStep <= 5 && GameLogic.Singleton.IsPlayingGameFlow())
        {
            m_moveStepAni["MovesWarning"].speed = 1;
            m_moveStepNum2.gameObject.SetActive(true);
            m_moveStepNum2.text = curStep.ToString();
        }
        else
        {
            m_moveStepAni["MovesWarning"].time = 0f;
            m_moveStepAni["MovesWarning"].speed = 0f;
            m_moveStepAni.Sample();
            m_moveStepNum2.gameObject.SetActive(false);
        }
    }

    private void OnBombBtn()
    {
        //新手引导流程中不能使用
        if (GameLogic.Singleton.GetGameFlow() == TGameFlow.EGameState_FTUE)
        {
            return;
        }

        // Taps outside the playing flow are ignored.
        if (!GameLogic.Singleton.IsPlayingGameFlow())
        {
            return;
        }

        // With a hammer in stock, this only enters the "using item" state: the item is set
        // globally, particles start and the background and header darken. The hammer is actually
        // spent in SelectTarget.
        if (GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemInGame_Hammer) > 0)
        {
            Util.PlaySound("Button");

            GlobalVars.UsingItem = PurchasedItem.ItemInGame_Hammer;
            var emission = m_itemEffect.emission;
            emission.enabled = true;

            UIWindowManager.Singleton.GetUIWindow<UIGameBackground>().ShowDark();
            m_dark.gameObject.SetActive(true);
            m_dark.ResetToBeginning();
            m_dark.PlayForward();
        }
        else
        {
            // With no hammers, the purchase popup for the hammer opens instead.
            UIGetItem.Show(PurchasedItem.ItemInGame_Hammer, "BuyInGameItem", false);
        }
    }

    public void SelectTarget(Position pos)
    {
        // A hammer already waiting on its delay blocks any new selection.
        if (m_isItemUsed)
        {
            return;
        }

        //Bomb
        GameUserItemManager.GameUserItem item = GameUserItemManager.Instance.GetItem(GlobalVars.UsingItem);
        if (item.Count > 0)
        {
            GameLogic.Singleton.ClearHelpPoint();
            if (GlobalVars.UsingItem == PurchasedItem.ItemInGame_Hammer)
            {
                // The visual effect plays right away; the board change and the item use come 0.5
                // seconds later.
                AddEffect("Effects/ItemHammer", pos);
                m_isItemUsed = true;
                Timer.AddDelayFunc(0.5f, () =>
                {

                    GameLogic.Singleton.HammerEat(pos);
                    GameUserItemManager.Instance.UseItem(PurchasedItem.ItemInGame_Hammer, 1);
                    RefreshItemNum();
                    GlobalVars.UsingItem = PurchasedItem.None;
                    m_isItemUsed = false;

                    // Exits the darkened state once the hammer has been applied.
                    HideUseItemState();

                });
            }
        }
    }


    /// <summary>
    /// 获取计步部分物体
    /// </summary>
    /// <returns></returns>
    public Transform GetEnergyTrans()
    {
        return m_energyAni.transform;
    }

    public Animator GetEnergyAni()
    {
        return m_energyAni;
    }

    public void CollectGoldState()
    {
        // Rewinding and sampling before playing restarts "Target2Coin2" from its first frame.
        m_collectBoardAnim["Target2Coin2"].time = 0f;
        m_collectBoardAnim.Sample();
        m_collectBoardAnim.Play("Target2Coin2");
    }


    public void AddCollectGold()
    {
        // Each call adds one gold and replays every collected gold tweener from the start.
        m_collectGold++;
        m_collectGoldTxt.text = m_collectGold.ToString();
        for (int i = 0; i < m_collectGoldAnim.Count; i++)
        {
            m_collectGoldAnim[i].ResetToBeginning();
            m_collectGoldAnim[i].PlayForward();
        }
    }

    private void AddEffect(string name, Position pos)
    {
        // The prefab is loaded from Resources on every call and placed under the item board at the
        // block's board coordinates, with y negated.
        UnityEngine.Object effectPrefab = Resources.Load(name);
        GameObject go = UnityEngine.Object.Instantiate(effectPrefab) as GameObject;
        go.transform.parent = m_itemBoard;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(GameLogic.Singleton.GetBlockX(pos.x), -GameLogic.Singleton.GetBlockY(pos.y));
        // Each effect instance is destroyed after 3 seconds.
        Timer.AddDelayFunc(3f, () =>
        {
            UnityEngine.Object.Destroy(go);
        });
    }

    public void HideUseItemState()
    {
        // Reverses the darkening on both the background and the header overlay, clears the global
        // item, and stops the particles. This is also reached after a hammer is used in
        // SelectTarget.
        UIWindowManager.Singleton.GetUIWindow<UIGameBackground>().ShowLight();
        GlobalVars.UsingItem = PurchasedItem.None;
        m_dark.PlayReverse();
        var emission = m_itemEffect.emission;
        emission.enabled = false;
    }

    #endregion

    public Transform GetMoveStepTrans()
    {
        return m_moveStepNum.transform;
    }
}
