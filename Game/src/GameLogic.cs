/*
 * Drives one level frame by frame: Update, unless paused, advances the pools, zone, drop logic and
 * transporter, moves, lands and removes pieces in UpdateBlocks, and takes touches only while the
 * flow is Playing. Swaps, bombs, the hammer and nest milk all start eating through EatBlock, which
 * only marks a piece with a delay; UpdateBlocks plays its effect, sets off bombs and removes it
 * once its eat time has run. Whenever nothing drops or eats, OnBoardSettled runs, and
 * m_moveInProgress and m_milkShooting make its end-of-move checks (win, step limit, no move and
 * resort) run once per move. A won level then passes through the step-reward and special-eating
 * flows before UIStageWin shows.
 */
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;

/// <summary>
/// Runs one level on the board of BlockAreaGame: builds it from GlobalVars.CurStageData, takes the
/// player's swaps, eats lines and bombs, drops and refills through DropLogic, counts moves and
/// targets, and ends the level with UIStageWin or the game-end window.
/// </summary>
public class GameLogic : BlockAreaGame
{
    /// <summary>
    /// The fail reasons under the name GameStateImpl uses: NoReason is TGameFailReason.None.
    /// </summary>
    public static class FailReason
    {
        public const TGameFailReason NoReason = TGameFailReason.None;
    }

    /// <summary>
    /// Set by each constructor call, so it refers to the GameLogic built last.
    /// </summary>
    public static GameLogic Singleton;

    private GameEnergy m_gameEnergy;
    private GameFruit m_gameFruit;
    private Transform m_effectPool;
    /// <summary>
    /// Reset to None by Init and set by Fail through SetGameFailReason; GetFailReason hands it out.
    /// </summary>
    private TGameFailReason m_failReason;
    /// <summary>
    /// While true, Update and FixedUpdate return at once, so drops, eating, belts and input all
    /// freeze.
    /// </summary>
    private bool m_paused;
    // Set by every move; the end-of-move checks run once the board has settled.
    private bool m_moveInProgress;
    /// <summary>
    /// The piece picked by a press, or UnAvailablePos when none is picked; every swap attempt and
    /// bomb tap clears it.
    /// </summary>
    private Position m_selected = Position.UnAvailablePos;
    /// <summary>
    /// True only from a press on a selectable piece until the drag passes half a cell or the button
    /// is released.
    /// </summary>
    private bool m_dragging;
    /// <summary>
    /// m_touchX and m_touchY keep the press point from TranslateTouch, which each later drag frame
    /// is measured against.
    /// </summary>
    private int m_touchX;
    private int m_touchY;
    /// <summary>
    /// Scratch buffer that CheckEatLine fills; only its first count entries belong to the current
    /// EatLine call.
    /// </summary>
    private Position[] m_eatPos = new Position[64];
    /// <summary>
    /// Cleared at the start of every UpdateBlocks and filled with the pieces that landed in that
    /// frame.
    /// </summary>
    private List<Position> m_landed = new List<Position>();
    /// <summary>
    /// Game time after which the step-reward flow gives way to eating the leftover specials.
    /// </summary>
    private float m_endPhaseTime;
    /// <summary>
    /// One coin per special set off in the end phases (AddEndGold); UIStageWin.Show receives the
    /// total.
    /// </summary>
    private int m_bombNum;
    /// <summary>
    /// Milk shots in flight; OnBoardSettled ends no move while it is above zero, and OnMilkShot
    /// counts it down.
    /// </summary>
    private int m_milkShooting;

    public GameLogic()
    {
        Singleton = this;
    }

    /// <summary>
    /// Builds the level of GlobalVars.CurStageData; a seed of -1 takes the stage's own Seed.
    /// </summary>
    public void Init(int seed)
    {
        PlayingStageData = GlobalVars.CurStageData.Copy;
        PlayingStageData.Init();
        // The playing targets count up from 0 to the stage's counts.
        foreach (CollectData target in PlayingStageData.CollectTargets)
        {
            target.CollectCount = 0;
            target.UICount = 0;
            target.State = CollectState.Collecting;
        }
        base.Init();

        // Any negative seed falls back to the stage's Seed, not only -1.
        if (seed < 0)
        {
            seed = PlayingStageData.Seed;
        }
        // GetRandomColor and Resort both draw from this generator, and m_gameHead.Reset is given
        // the same seed.
        m_random = new MyRandom(seed);
        m_failReason = TGameFailReason.None;
        m_paused = false;
        m_selected = Position.UnAvailablePos;
        m_dragging = false;
        m_bombNum = 0;
        m_milkShooting = 0;
        // The first settled board is checked like the end of a move (a board with no move is resorted).
        m_moveInProgress = true;
        // This pool is handed to GameEffect and is the parent of every particle and fly effect
        // this class adds.
        m_effectPool = gameAreaObject.transform.FindChild("CapsPool/GameEffectPool");

        InitSingleton();
        CastleFlyEffectManager.Singleton.InitSingleton();
        m_gameZone = GameZone.Singleton;
        m_gameZone.InitSingleton(this);
        m_gameZone.InitRes(BlockScaleX, BlockScaleY);
        m_gameZone.InitLogic();
        m_gameZone.ProcessAngles4Dir();
        m_gameZone.PrepareBackground();

        m_gameFruit = new GameFruit();
        m_gameFruit.ResetFruitData();
        // A piece is made only on a cell with grid data that can take drops and lacks
        // NotGenerateCap; isinit true lets CreateBlock place the stage's fixed pieces, and
        // avoidLine true redraws colours that would complete a line at once.
        for (int x = BlockXStart; x <= BlockXEnd; x++)
        {
            for (int y = BlockYStart; y <= BlockYEnd; y++)
            {
                if (PlayingStageData.GridData[x, y] != 0 && PlayingStageData.CheckDropAble(x, y)
                    && !PlayingStageData.CheckGridFlag(x, y, GridFlag.NotGenerateCap))
                {
                    CreateBlock(x, y, true, -1, false, true);
                }
            }
        }

        // Runs after the pieces exist, since the transporter is handed m_blocks together with the
        // back images and grid data.
        m_gameTransporter.InitSingleton(m_gridBackImage, m_blocks, m_gridDatas);
        m_gameTransporter.InitLogic();
        for (int x = BlockXStart; x <= BlockXEnd; x++)
        {
            for (int y = BlockYStart; y <= BlockYEnd; y++)
            {
                // Cells without a back image are skipped.
                if (m_gridBackImage[x, y] != null)
                {
                    m_gridBackImage[x, y].Refresh();
                }
            }
        }
        m_gameTransporter.GeneratePortalGameObject();
        GenerateFishObject();
        ProcessFruitExitSprites();
        m_dropLogic.InitLogic();

        m_gameEnergy = new GameEnergy();
        m_gameEnergy.InitSingleton(this);
        m_gameEnergy.InitLogic();
        new GameEffect(this, m_effectPool, m_gamePool).InitRes();

        m_gameHead.ShowWindow();
        m_gameHead.Reset(seed);
        m_gameHead.Refresh();
        // The header starts from the stage's full move count.
        m_gameHead.OnChangeStep(PlayingStageData.StepLimit);
        m_gameMenu.ShowWindow();
        UIWindowManager.Singleton.GetUIWindow<UIGameEnd>().Reset();
        SingletonClass<PreGameItem>.Singleton.CheckPreGameItem();
        // Each start counts a try; the win or fail event reports the count (UIStageWin, UIQuitGame).
        DB.SetInt("StageTryTime", DB.GetInt("StageTryTime") + 1);
        if (GameEnviroment.Instance.EnableGA)
        {
            // The start event is sent only when analytics is enabled; the try counter above counts
            // up regardless.
            GameStat.GALevelProgressEvent(GAProgressionStatus.Start);
        }
        GameUtil.PlayMusic();
        // Play starts when the target preview hides (UIStageTarget.OnHideEffectPlayOver).
        UIStageTarget.Show(UIStageTarget.TargetMode.GameStart);
    }

    public void ClearGame()
    {
        for (int x = BlockXStart; x <= BlockXEnd; x++)
        {
            for (int y = BlockYStart; y <= BlockYEnd; y++)
            {
                if (m_blocks[x, y] != null)
                {
                    // Each piece frees its shadow object before its GameObject is destroyed, and
                    // the cell is emptied.
                    m_blocks[x, y].FreeShadowObject();
                    Object.Destroy(m_blocks[x, y].transform.gameObject);
                    m_blocks[x, y] = null;
                }
            }
        }
        ReleaseBackImages();
        m_gameTransporter.Clear();
        m_gameZone.Hide();
        m_dropLogic.ClearLogic();
        ClearLogic();
        m_gameHead.HideWindow(false);
        m_gameMenu.HideWindow(false);
        m_showTimeUI.HideWindow(false);
        // With the flow at End, Update takes no more input and OnBoardSettled matches none of its
        // branches.
        SetGameFlow(TGameFlow.EGameState_End);
    }

    public void PauseGame()
    {
        m_paused = true;
    }

    public void ResumeGame()
    {
        m_paused = false;
    }

    public void Update()
    {
        if (m_paused)
        {
            return;
        }
        m_gamePool.Update();
        m_gameZone.Update();
        m_dropLogic.Update();
        UpdateBlocks();
        m_gameTransporter.Update();
        m_gameTransporter.UpdateDropEnd();
        DropDown();
        m_gameEnergy.Update();
        // Settled means nothing drops or is being eaten, the drop logic reports its end and the
        // transporter's AutoMoveStartTime is 0; this is true on every quiet frame, so
        // OnBoardSettled relies on its own flags to act once per move.
        if (!HasDropingOrEating() && m_dropLogic.CheckDropEnd() && m_gameTransporter.AutoMoveStartTime == 0)
        {
            OnBoardSettled();
        }
        // Input is read after the board has been updated, and only in Playing, so tutorial and end
        // phases ignore touches.
        if (m_gameFlow == TGameFlow.EGameState_Playing)
        {
            ProcessInput();
        }
    }

    public void FixedUpdate()
    {
        if (!m_paused)
        {
            m_dropLogic.FixedUpdate();
        }
    }

    public override bool DropDown()
    {
        return m_dropLogic.DropDown();
    }

    public TGameFailReason GetFailReason()
    {
        return m_failReason;
    }

    public void SetGameFailReason(TGameFailReason reason)
    {
        m_failReason = reason;
    }

    public bool IsPlayingGameFlow()
    {
        return m_gameFlow == TGameFlow.EGameState_Playing;
    }

    /// <summary>
    /// More moves after a failure: play goes on from the settled board.
    /// </summary>
    public void AddStep(int step)
    {
        // The added steps go onto whatever is left, e.g. 0 left plus 5 gives 5.
        PlayingStageData.StepLimit += step;
        SetGameFlow(TGameFlow.EGameState_Playing);
        m_gameHead.OnChangeStep(PlayingStageData.StepLimit);
        // Makes the next settled frame rerun the end-of-move checks on the current board, so a
        // board with no move is resorted.
        m_moveInProgress = true;
    }

    public CapBlock[,] GetBlocks()
    {
        return m_blocks;
    }

    public Position GetEnergyFullPosition()
    {
        return FindPregameItemRandPos();
    }

    /// <summary>
    /// A colour of the stage: from its weights, else Block1 up to below ColorCount (as GameEffect
    /// loads their effects).
    /// </summary>
    public TBlockColor GetRandomColor()
    {
        List<TBlockColor> weighted = PlayingStageData.ColorWeightValues;
        if (weighted.Count > 0)
        {
            // Picks uniformly among the list entries, so a colour listed three times is three
            // times as likely as one listed once.
            return weighted[m_random.Next() % weighted.Count];
        }
        // E.g. a ColorCount of 5 below MaxColor gives count 4, so the colour is Block1 plus 0 to
        // 3.
        int count = Mathf.Min(PlayingStageData.ColorCount, (int)TBlockColor.MaxColor) - 1;
        return TBlockColor.Block1 + m_random.Next() % count;
    }

    public void HammerEat(Position pos)
    {
        EatBlock(pos, 0f);
        // The hammer uses no step, yet the eat it starts still ends in the usual end-of-move
        // checks.
        m_moveInProgress = true;
    }

    public void CheckFTUE()
    {
        if (!GameUtil.CheckNeedFTUE())
        {
            return;
        }
        // The FTUE flow stops input until the tutorial's closing callback sets Playing again.
        SetGameFlow(TGameFlow.EGameState_FTUE);
        // Reads FtueManager.Instance.CurrentFtue.Items, so a tutorial must already be loaded for
        // this stage.
        m_ftue.LoadFtueData(FtueManager.Instance.CurrentFtue.Items);
        m_ftue.ShowFTUE(() =>
        {
            // Gone through: the stage's tutorial does not show again.
            LocalUser.Current.StageFTUEFinished = GlobalVars.CurStageNum;
            DB.SetInt("StageFTUEFinished", GlobalVars.CurStageNum);
            SetGameFlow(TGameFlow.EGameState_Playing);
        });
    }

    /// <summary>
    /// A full nest (Hp 0) shoots its milk: CustomConfig.MilkShootCount random pieces take its colour,
    /// and the nest is eaten.
    /// </summary>
    public void ProcessNest()
    {
        for (int x = BlockXStart; x <= BlockXEnd; x++)
        {
            for (int y = BlockYStart; y <= BlockYEnd; y++)
            {
                CapBlock nest = m_blocks[x, y];
                // A nest already being eaten is skipped, so each full nest shoots only once.
                if (nest == null || !nest.IsNest() || nest.Hp > 0 || nest.IsEating())
                {
                    continue;
                }
                TBlockColor color = NestColor(nest);
                foreach (Position dest in FindMilkShootRandPos(color, CustomConfig.MilkShootCount))
                {
                    // Each shot is counted before its effect starts; OnMilkShot counts it back
                    // down when the effect calls it.
                    m_milkShooting++;
                    GameEffect.Instance.MilkShootEffect(x, y, color, dest, () => OnMilkShot(dest, color));
                }
                m_gameEnergy.MilkShootSignal = m_milkShooting > 0;
                EatBlock(new Position(x, y), 0f);
                // OnBoardSettled sees this flag set again and waits for the board to settle after
                // the shots and the eaten nest.
                m_moveInProgress = true;
            }
        }
    }

    public override bool CreateBlock(int x, int y, bool avoidLine, int inVisibleBeforeY = -1, bool fixedblock = false, bool isinit = false)
    {
        CapBlock block = new CapBlock(this);
        // The clone of the hidden cap template starts hidden too.
        block.transform.gameObject.SetActive(true);
        block.SetScale(Vector3.one);
        block.CurState = BlockState.Normal;
        // RefreshBlockPos hides the piece until it has fallen below the row this value names; -1
        // leaves it shown.
        block.m_invisibleBeforeY = inVisibleBeforeY;
        m_blocks[x, y] = block;

        StageBlock stageBlock;
        int fruitIndex;
        // Fixed stage pieces come from StaticBlockMap only while the board is first built; later
        // pieces are never taken from it.
        if (isinit && PlayingStageData.StaticBlockMap.TryGetValue(Position.ToInt(x, y), out stageBlock))
        {
            block.Change(stageBlock);
            if (block.color == TBlockColor.Fruit)
            {
                m_gameFruit.AddFixedupFruit();
            }
        }
        else if (!isinit && PlayingStageData.CheckGridFlag(x, createYPoint, GridFlag.GiftBirth) && m_gameFruit.CanGetFruit(out fruitIndex))
        {
            block.ChangeColor(TBlockColor.Fruit);
            m_gameFruit.giftCount++;
        }
        else
        {
            block.ChangeColor(GetRandomColor());
            // A few redraws keep a new piece from completing a line at once.
            for (int i = 0; avoidLine && i < 10 && IsHaveLine(new Position(x, y)); i++)
            {
                block.ChangeColor(GetRandomColor());
            }
        }
        block.InitLockState(PlayingStageData, x, y);
        block.SetDepthByPosition(y);
        RefreshBlockPos(new Position(x, y));
        return true;
    }

    public override void RefreshBlockPos(Position p)
    {
        CapBlock block = m_blocks[p.x, p.y];
        if (block == null)
        {
            return;
        }
        // Rows grow downward in GetYPosF, so the world y is its negative; x_move and y_move shift
        // the piece off its cell's spot.
        float y = GetYPosF(p.y) + block.y_move;
        block.SetBlockPos(new Vector3(GetXPosF(p.x) + block.x_move, -y, 0));
        // A new piece shows once it has fallen below the row above its spawn cell.
        block.transform.gameObject.SetActive(y > GetYPosF(block.m_invisibleBeforeY) + CurBlockHeight / 2);
    }

    /// <summary>
    /// Eats the line through position; 4 or more pieces leave a bomb where CheckEatLine puts it.
    /// </summary>
    public override bool EatLine(Position position)
    {
        TBlockColor genColor;
        Position genPos;
        int maxCount, count;
        if (!CheckEatLine(position, m_eatPos, out genColor, out genPos, out maxCount, out count))
        {
            return false;
        }
        // Every listed piece starts eating except the one at genPos, which stays to become the
        // bomb.
        for (int i = 0; i < count; i++)
        {
            if (m_eatPos[i] != genPos)
            {
                EatBlock(m_eatPos[i], 0f);
            }
        }
        // When CheckEatLine puts no bomb, genPos is unavailable and nothing below runs.
        if (genPos.IsAvailable())
        {
            CapBlock block = m_blocks[genPos.x, genPos.y];
            // The piece that turns into the bomb counts as eaten too.
            CountEaten(block.color, genPos);
            BreakIce(genPos);
            block.ChangeColor(genColor);
            // GetYPos takes both coordinates of the cell.
            FlyEffectManager.Singleton.AddPartile(CapsConfig.AddSpecialEffect, string.Empty, GetXPos(genPos.x), GetYPos(genPos.x, genPos.y), m_effectPool, 0f, 1);
        }
        return true;
    }

    private void ProcessInput()
    {
        int ox, oy;
        if (Input.GetMouseButtonDown(0))
        {
            Position p = TranslateTouch(Input.mousePosition, out ox, out oy);
            m_dragging = false;
            // A press off the board or on an empty cell drops the selection.
            if (!GameUtil.CheckPosAvailable(p) || m_blocks[p.x, p.y] == null)
            {
                m_selected = Position.UnAvailablePos;
                // A tap off the board puts the hammer away.
                if (GlobalVars.UsingItem == PurchasedItem.ItemInGame_Hammer)
                {
                    m_gameHead.HideUseItemState();
                }
                return;
            }
            if (GlobalVars.UsingItem == PurchasedItem.ItemInGame_Hammer)
            {
                // With the hammer out, a press only picks or cancels its target and never selects
                // or swaps.
                if (CanHammerEat(p))
                {
                    m_gameHead.SelectTarget(p);
                }
                else
                {
                    m_gameHead.HideUseItemState();
                }
                return;
            }
            // Squared distance 1 means a direct neighbour: (3,4) next to (3,5) is 1, while the
            // diagonal (4,5) is 2 and picks instead.
            if (m_selected.IsAvailable() && Position.GetSquaredDistance(m_selected, p) == 1)
            {
                TrySwap(m_selected, p);
                m_selected = Position.UnAvailablePos;
                return;
            }
            if (m_selected == p && m_blocks[p.x, p.y].IsBomb() && CanSelect(p.x, p.y))
            {
                // A second tap on a selected bomb sets it off.
                UseStep();
                EatBlock(p, 0f);
                m_selected = Position.UnAvailablePos;
                return;
            }
            // Dragging starts only from a piece that can be selected.
            m_selected = CanSelect(p.x, p.y) ? p : Position.UnAvailablePos;
            m_dragging = m_selected.IsAvailable();
            m_touchX = ox;
            m_touchY = oy;
        }
        else if (m_dragging && Input.GetMouseButton(0))
        {
            // Dragging half a cell away from the press swaps toward the drag.
            TranslateTouch(Input.mousePosition, out ox, out oy);
            // Either axis alone past half a cell is enough, measured from the press point rather
            // than the previous frame.
            if (Mathf.Abs(ox - m_touchX) > CurBlockWidth / 2 || Mathf.Abs(oy - m_touchY) > CurBlockHeight / 2)
            {
                m_dragging = false;
                TDirection dir = GameUtil.GetDirByPosition(ox, oy, new Position(m_touchX, m_touchY));
                TrySwap(m_selected, GameUtil.GoTo(m_selected, dir, 1));
                m_selected = Position.UnAvailablePos;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Releasing ends the drag but keeps the selection, so a later press on a neighbour
            // still swaps.
            m_dragging = false;
        }
    }

    private void TrySwap(Position a, Position b)
    {
        // The swap also has to pass the drop logic's check for moves made while pieces are still
        // falling.
        if (!CanSwap(a, b) || !m_dropLogic.CheckMoveWhenDroping(a, b))
        {
            return;
        }
        CapBlock blockA = m_blocks[a.x, a.y];
        CapBlock blockB = m_blocks[b.x, b.y];
        // The pieces are swapped before the checks; blockA and blockB were read first, so blockA
        // now sits at b.
        SwapBlocks(a, b);
        if (GameUtil.CanSpecialExchange(blockA, blockB))
        {
            UseStep();
            // The rainbow eats every piece of the colour it was swapped with.
            if (blockA.color == TBlockColor.EatAColor)
            {
                EatColor(b, blockB.color);
            }
            else
            {
                EatColor(a, blockA.color);
            }
            return;
        }
        // A swap that makes no line is put back and uses no step.
        if (!IsHaveLine(a) && !IsHaveLine(b))
        {
            SwapBlocks(a, b);
            return;
        }
        UseStep();
        EatLine(a);
        // EatLine(a) may already have started eating the piece at b, for instance when both lie on
        // one line, so b is checked only while it is still Normal.
        if (m_blocks[b.x, b.y].CurState == BlockState.Normal)
        {
            EatLine(b);
        }
    }

    private bool CanSwap(Position a, Position b)
    {
        // Only b is checked for bounds; a comes from the selection and is on the board.
        if (!GameUtil.CheckPosAvailable(b) || !CanSelect(a.x, a.y) || !CanSelect(b.x, b.y))
        {
            return false;
        }
        if (!m_blocks[a.x, a.y].IsExchangeBlock() || !m_blocks[b.x, b.y].IsExchangeBlock())
        {
            return false;
        }
        // A rope on the edge between the two cells stops the swap.
        return !m_dropLogic.HasRopes(a.x, a.y, GameUtil.GetDirByPosition(b.x, b.y, a));
    }

    private void SwapBlocks(Position a, Position b)
    {
        // Moves the pieces in the array and on screen, and resets their draw depth to the new
        // rows.
        ExchangeBlocks(a, b);
        RefreshBlockPos(a);
        RefreshBlockPos(b);
        m_blocks[a.x, a.y].SetDepthByPosition(a.y);
        m_blocks[b.x, b.y].SetDepthByPosition(b.y);
    }

    /// <summary>
    /// Swaps only the array entries with nothing redrawn; Help uses this to try swaps unseen.
    /// </summary>
    private void ExchangeBlocks(Position a, Position b)
    {
        CapBlock block = m_blocks[a.x, a.y];
        m_blocks[a.x, a.y] = m_blocks[b.x, b.y];
        m_blocks[b.x, b.y] = block;
    }

    private void UseStep()
    {
        // The stage data in GlobalVars decides whether moves are counted: with a StepLimit of 0
        // there, no step is taken off, but fruit countdown, belt move and end-of-move checks still
        // happen.
        if (GlobalVars.CurStageData.StepLimit > 0)
        {
            PlayingStageData.StepLimit--;
            m_gameHead.OnChangeStep(PlayingStageData.StepLimit);
        }
        m_gameFruit.CountDownSpecialDropDown();
        m_gameTransporter.SetNeedMove();
        m_moveInProgress = true;
    }

    /// <summary>
    /// Moves falling pieces, lands those that cannot fall further and removes eaten ones; landed
    /// pieces are then checked for lines.
    /// </summary>
    private void UpdateBlocks()
    {
        // One time is read for the whole pass, so every eat start and end in this frame compares
        // against the same moment.
        float now = GetGameTimeSinceStartUp();
        m_landed.Clear();
        for (int x = BlockXStart; x <= BlockXEnd; x++)
        {
            for (int y = BlockYStart; y <= BlockYEnd; y++)
            {
                CapBlock block = m_blocks[x, y];
                if (block == null)
                {
                    continue;
                }
                if (block.CurState == BlockState.Moving)
                {
                    RefreshBlockPos(new Position(x, y));
                }
                else if (block.CurState == BlockState.MovingEnd)
                {
                    // A piece whose drop the drop logic still has running stays in MovingEnd until
                    // a later frame.
                    if (m_dropLogic.CheckDropping(x, y))
                    {
                        continue;
                    }
                    block.IsAutoMoveEnd = false;
                    block.CurState = BlockState.Normal;
                    block.InitLockState(PlayingStageData, x, y);
                    // Lowers the count of dropping pieces that HasDropingOrEating reads for the
                    // settled check.
                    ChangeDroppingCount(-1);
                    // A landed piece is always shown, whatever row it spawned above.
                    block.m_invisibleBeforeY = -1;
                    RefreshBlockPos(new Position(x, y));
                    block.SetDepthByPosition(y);
                    m_landed.Add(new Position(x, y));
                }
                else if (block.IsEating() && now >= block.m_eatStartTime)
                {
                    // The flag lets the effect, animation and bomb blast start only on the first
                    // frame of eating.
                    if (!block.EatEffectPlayed)
                    {
                        block.EatEffectPlayed = true;
                        GameEffect.Instance.EatBlockEffect(block, x, y);
                        block.PlayEatAnim();
                        if (block.IsBomb())
                        {
                            ExplodeBomb(new Position(x, y), block.color);
                        }
                    }
                    // After EatDuration the piece is removed and the eating count that
                    // HasDropingOrEating reads goes down.
                    if (now >= block.m_eatStartTime + block.EatDuration)
                    {
                        m_blocks[x, y] = null;
                        ChangeEatingCount(-1);
                        block.FreeShadowObject();
                        Object.Destroy(block.transform.gameObject);
                    }
                }
            }
        }
        // Landed pieces are checked only after the whole board is walked, so each line test sees
        // every piece that landed this frame.
        foreach (Position p in m_landed)
        {
            CapBlock block = m_blocks[p.x, p.y];
            // A landed piece already caught by an earlier EatLine in this loop is no longer Normal
            // and is skipped.
            if (block == null || block.CurState != BlockState.Normal)
            {
                continue;
            }
            // A fruit landing on a GiftExit cell is eaten there instead of being tested for a
            // line.
            if (block.color == TBlockColor.Fruit && PlayingStageData.CheckGridFlag(p.x, p.y, GridFlag.GiftExit))
            {
                EatBlock(p, 0f);
            }
            else if (IsHaveLine(p))
            {
                EatLine(p);
            }
        }
    }

    private void OnBoardSettled()
    {
        // End-of-move checks need Playing, a move still open and no milk in the air.
        if (m_gameFlow == TGameFlow.EGameState_Playing && m_moveInProgress && m_milkShooting == 0)
        {
            // The belts move once after each move before the move is over.
            m_gameTransporter.OnDropEnd();
            // Until the belts have finished, the flag stays set and the checks run again on a
            // later settled frame.
            if (!m_gameTransporter.IsAutoProtalMoveEnd())
            {
                return;
            }
            // Cleared before ProcessNest, so a nest that fires sets it again and the return below
            // waits for the next settle.
            m_moveInProgress = false;
            m_gameEnergy.FinishAddEnergy();
            ProcessNest();
            if (m_moveInProgress)
            {
                return;
            }
            // The win check comes first, so a last move that completes the targets wins even with
            // no steps left.
            if (GameUtil.IsStageFinish())
            {
                StartStepReward();
            }
            else if (CheckLimit())
            {
                Fail(TGameFailReason.StepLimit);
            }
            else if (!Help())
            {
                Resort();
            }
        }
        else if (m_gameFlow == TGameFlow.EGameState_EndStepRewarding && GetGameTimeSinceStartUp() > m_endPhaseTime)
        {
            SetGameFlow(TGameFlow.EGameState_EndEatingSpecial);
        }
        else if (m_gameFlow == TGameFlow.EGameState_EndEatingSpecial)
        {
            // The bombs and rainbows left on the board go off one at a time, each worth a coin.
            int x, y;
            // Each settled frame sets off one special; its eating unsettles the board, and the
            // next settle takes the next one.
            if (GetBombOrRainbow(out x, out y) != null)
            {
                TriggerSpecial(new Position(x, y));
            }
            else
            {
                SetGameFlow(TGameFlow.EGameState_End);
                m_showTimeUI.HideWindow(true);
                UIStageWin.Show(m_bombNum);
            }
        }
    }

    /// <summary>
    /// The won level's moves left become bombs (GameEffect.StepRewardEffect), one every 0.3 s.
    /// </summary>
    private void StartStepReward()
    {
        SetGameFlow(TGameFlow.EGameState_EndStepRewarding);
        m_gameHead.CollectGoldState();
        m_showTimeUI.ShowWindow();
        // Which cells turn into bombs is decided here, from the number of moves left.
        GenStepRewardList(PlayingStageData.StepLimit);
        for (int i = 0; i < stepRewardList.Count; i++)
        {
            Position pos = stepRewardList[i];
            // Callback i runs 0.3 s × i from now: with 3 moves left they run at 0, 0.3 and 0.6 s.
            Timer.AddDelayFunc(0.3f * i, () =>
            {
                PlayingStageData.StepLimit--;
                m_gameHead.OnChangeStep(PlayingStageData.StepLimit);
                GameEffect.Instance.StepRewardEffect(pos);
            });
        }
        // StepRewardEffect changes its piece 0.5 s after it starts.
        m_endPhaseTime = GetGameTimeSinceStartUp() + 0.3f * stepRewardList.Count + 0.6f;
    }

    private void Fail(TGameFailReason reason)
    {
        // Stored before the game-end popup opens, so GetFailReason returns it from then on.
        SetGameFailReason(reason);
        SetGameFlow(TGameFlow.EGameState_End);
        GameState.Instance.PopUpGameEndUI();
    }

    private void TriggerSpecial(Position p)
    {
        if (m_blocks[p.x, p.y].IsBomb())
        {
            // The bomb goes off when its eating starts (UpdateBlocks).
            EatBlock(p, 0f);
        }
        else
        {
            // A rainbow earns its coin here, while a bomb earns it in ExplodeBomb once it goes off
            // outside Playing.
            AddEndGold(p);
            EatColor(p, GetRandomColor());
        }
    }

    /// <summary>
    /// Bomb1..Bomb4 eat the square of radius 1..4 around them, farther cells later by
    /// CapsConfig.BombEffectInterval a ring.
    /// </summary>
    private void ExplodeBomb(Position p, TBlockColor color)
    {
        // During play a blast feeds energy; in the end phases it earns a coin instead.
        bool playing = m_gameFlow == TGameFlow.EGameState_Playing;
        GameEffect.Instance.BombEffect(p, !playing);
        if (playing)
        {
            m_gameEnergy.BombExplode(p, color);
        }
        else
        {
            AddEndGold(p);
        }
        // E.g. Bomb2 at (4,4) gives range 2, covering x and y 2 to 6, 25 cells; corners like (2,2)
        // start eating after 2 × BombEffectInterval, and the bomb's own cell is skipped as it is
        // already eating.
        int range = color - TBlockColor.Bomb1 + 1;
        for (int dx = -range; dx <= range; dx++)
        {
            for (int dy = -range; dy <= range; dy++)
            {
                Position q = new Position(p.x + dx, p.y + dy);
                if (GameUtil.CheckPosAvailable(q))
                {
                    EatBlock(q, CapsConfig.BombEffectInterval * Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)));
                }
            }
        }
    }

    private void AddEndGold(Position p)
    {
        m_bombNum++;
        GameEffect.Instance.CollectGoldEffect(p.x, p.y);
    }

    private void EatColor(Position rainbowPos, TBlockColor color)
    {
        GameEffect.Instance.PlayEatColorImpactEffect(rainbowPos, color, true);
        // The rainbow itself is eaten at once, and the pieces of the colour follow after 0.1 s.
        EatBlock(rainbowPos, 0f);
        for (int x = BlockXStart; x <= BlockXEnd; x++)
        {
            for (int y = BlockYStart; y <= BlockYEnd; y++)
            {
                if (CanRainbowEat(x, y) && m_blocks[x, y].color == color)
                {
                    EatBlock(new Position(x, y), 0.1f);
                }
            }
        }
    }

    /// <summary>
    /// Starts eating the piece at p (locked cells keep theirs); it counts toward its target, breaks
    /// the ice under it and fills the nests next to it.
    /// </summary>
    private void EatBlock(Position p, float delay)
    {
        CapBlock block = m_blocks[p.x, p.y];
        // A piece already eating is ignored, so one caught by two lines or two bomb rings counts
        // only once.
        if (block == null || block.IsEating() || PlayingStageData.IsLocked(p.x, p.y))
        {
            return;
        }
        // LogicBlock.Eat counts the colour through AddEatBlock; the flight to the target is added here.
        int collectIndex = FindCollectIndex(block.color);
        // With a delay the piece stays on its cell, only marked as eating, until UpdateBlocks
        // removes it.
        block.Eat(delay);
        if (collectIndex >= 0)
        {
            FlyToTarget(collectIndex, p);
        }
        if (block.color == TBlockColor.Fruit)
        {
            m_gameFruit.Eat();
        }
        // Ice and nests react at once, even when the piece's own eating is delayed.
        BreakIce(p);
        ChargeNests(p, block.color);
    }

    private void CountEaten(TBlockColor color, Position p)
    {
        // Used for pieces that are counted without being eaten through Eat: the piece turned into
        // a bomb, and broken ice.
        int collectIndex = FindCollectIndex(color);
        AddEatBlock(color);
        if (collectIndex >= 0)
        {
            FlyToTarget(collectIndex, p);
        }
    }

    private int FindCollectIndex(TBlockColor color)
    {
        List<CollectData> targets = PlayingStageData.CollectTargets;
        for (int i = 0; i < targets.Count; i++)
        {
            // The first target of the colour still collecting wins; a target in any other state is
            // skipped, and -1 means none.
            if (targets[i].BlockColor == color && targets[i].State == CollectState.Collecting)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Flies a collected piece to its target in the header; the shown count goes up when it lands.
    /// </summary>
    private void FlyToTarget(int index, Position p)
    {
        CollectData target = PlayingStageData.CollectTargets[index];
        // Same negated y as RefreshBlockPos, at z -1.
        Vector3 from = new Vector3(GetBlockX(p.x), -GetBlockY(p.y), -1);
        Vector3 to = GameUtil.GetUIObjectScreenPos(m_gameHead.GetCollectTrans(index), m_gameHead.CurCamera);
        FlyEffectManager.Singleton.AddFlyPartile("CollectFly", from, to, 0.5f, m_effectPool, () =>
        {
            // Only the shown count goes up when the flight lands.
            target.UICount++;
            m_gameHead.CollectFlyToDestination(index, GameUtil.GetCollectIconSpriteName(target.BlockColor));
        });
    }

    /// <summary>
    /// Eating over ice breaks one layer: double ice becomes ice, ice goes and counts as collected.
    /// </summary>
    private void BreakIce(Position p)
    {
        if (PlayingStageData.CheckGridFlag(p.x, p.y, GridFlag.IceDouble))
        {
            PlayingStageData.RemoveFlag(p.x, p.y, GridFlag.IceDouble);
            PlayingStageData.AddFlag(p.x, p.y, GridFlag.Ice);
            m_gridBackImage[p.x, p.y].RefreshIceLayerSprite();
        }
        else if (PlayingStageData.CheckGridFlag(p.x, p.y, GridFlag.Ice))
        {
            PlayingStageData.RemoveFlag(p.x, p.y, GridFlag.Ice);
            m_gridBackImage[p.x, p.y].layerIce.gameObject.SetActive(false);
            // The last ice layer counts toward an Ice target, while double ice only loses one
            // layer.
            CountEaten(TBlockColor.Ice, p);
        }
        else
        {
            // Without ice there is nothing to show, so the jelly particle plays only when a layer
            // broke.
            return;
        }
        FlyEffectManager.Singleton.AddPartile("JellyEffect", string.Empty, GetXPos(p.x), GetYPos(p.x, p.y), m_effectPool, 0f, 1);
    }

    /// <summary>
    /// A nest (Nest1..Nest6) next to an eaten piece of its colour (Block1..Block6) loses one Hp.
    /// </summary>
    private void ChargeNests(Position p, TBlockColor color)
    {
        // Walks the directions from EDir_Up to EDir_Left, skipping neighbours off the board.
        for (TDirection dir = TDirection.EDir_Up; dir <= TDirection.EDir_Left; dir++)
        {
            Position q = GameUtil.GoTo(p, dir, 1);
            if (!GameUtil.CheckPosAvailable(q))
            {
                continue;
            }
            CapBlock nest = m_blocks[q.x, q.y];
            if (nest != null && nest.IsNest() && NestColor(nest) == color && nest.Hp > 0)
            {
                // Hp stops at 0; a nest at 0 is left for ProcessNest to fire at the next settle.
                nest.ChangeHP(nest.Hp - 1);
            }
        }
    }

    private TBlockColor NestColor(CapBlock nest)
    {
        // The nest's offset from Nest1 picks the same offset from Block1: Nest3 gives Block3.
        return TBlockColor.Block1 + (nest.color - TBlockColor.Nest1);
    }

    private void OnMilkShot(Position dest, TBlockColor color)
    {
        // Each shot is counted down even when it changes nothing, so the move can end.
        m_milkShooting--;
        m_gameEnergy.MilkShootSignal = m_milkShooting > 0;
        CapBlock block = m_blocks[dest.x, dest.y];
        // A target cell that is empty or not Normal, for instance falling or being eaten, keeps
        // its piece.
        if (block != null && block.CurState == BlockState.Normal)
        {
            block.ChangeColor(color);
            EatLine(dest);
        }
    }

    // Whether the board holds a move: a bomb to set off, or a swap that makes a line.
    public override bool Help()
    {
        for (int x = BlockXStart; x <= BlockXEnd; x++)
        {
            for (int y = BlockYStart; y <= BlockYEnd; y++)
            {
                CapBlock block = m_blocks[x, y];
                if (block == null)
                {
                    continue;
                }
                Position a = new Position(x, y);
                // A bomb that can be selected counts as a move, since tapping it twice sets it
                // off.
                if (block.IsBomb() && CanSelect(x, y))
                {
                    return true;
                }
                // Each pair needs testing from one side only; a swap with the left or upper
                // neighbour is found from that neighbour.
                for (TDirection dir = TDirection.EDir_Right; dir <= TDirection.EDir_Down; dir++)
                {
                    Position b = GameUtil.GoTo(a, dir, 1);
                    if (!CanSwap(a, b))
                    {
                        continue;
                    }
                    if (GameUtil.CanSpecialExchange(block, m_blocks[b.x, b.y]))
                    {
                        return true;
                    }
                    // Swapped in the array only, tested for a line, then put back, so nothing
                    // moves on screen.
                    ExchangeBlocks(a, b);
                    bool line = IsHaveLine(a) || IsHaveLine(b);
                    ExchangeBlocks(a, b);
                    if (line)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private bool HasLine()
    {
        for (int x = BlockXStart; x <= BlockXEnd; x++)
        {
            for (int y = BlockYStart; y <= BlockYEnd; y++)
            {
                if (IsHaveLine(new Position(x, y)))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Shuffles the colours of the plain pieces until no line stands and a move exists; the level
    /// fails when 20 shuffles find none.
    /// </summary>
    private void Resort()
    {
        List<CapBlock> blocks = new List<CapBlock>();
        List<TBlockColor> colors = new List<TBlockColor>();
        for (int x = BlockXStart; x <= BlockXEnd; x++)
        {
            for (int y = BlockYStart; y <= BlockYEnd; y++)
            {
                // Only pieces that allow resorting take part; each keeps its cell and only the
                // colours are shuffled among them.
                if (m_blocks[x, y] != null && m_blocks[x, y].CanAutoResort())
                {
                    blocks.Add(m_blocks[x, y]);
                    colors.Add(m_blocks[x, y].color);
                }
            }
        }
        for (int tries = 0; tries < 20; tries++)
        {
            // A Fisher-Yates shuffle of the colours; each try shuffles on from the previous one.
            for (int i = colors.Count - 1; i > 0; i--)
            {
                int j = m_random.Next() % (i + 1);
                TBlockColor color = colors[i];
                colors[i] = colors[j];
                colors[j] = color;
            }
            for (int i = 0; i < blocks.Count; i++)
            {
                blocks[i].ChangeColor(colors[i]);
            }
            // A shuffle is kept only when no line stands ready and at least one move exists.
            if (!HasLine() && Help())
            {
                UIStageTarget.Show(UIStageTarget.TargetMode.AutoResort);
                return;
            }
        }
        // After 20 failed tries the pieces keep the colours of the last shuffle and the level
        // fails.
        Fail(TGameFailReason.CanNotResort);
    }
}
