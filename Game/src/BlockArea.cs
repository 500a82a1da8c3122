/*
 * Holds the logical match-three board: which cells of the stage grid are in use, the block placed
 * in each cell, and the rules for matching, locking, special layers and random cell picks. Init
 * must run before the other methods, because it derives the used bounds from
 * GlobalVars.CurStageData, allocates GridData inside them and resets the game flow. Matching runs
 * through GetBlockColor, which reports None for empty, off-grid, box and cream cells, so
 * IsSameColor, CheckEatLine and IsHaveLine stop a run at those cells. Drop and eat counting is
 * passed on to DropLogic, and eaten colors go to GamePool.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockArea
{
    //自定义Block宽高
    public float BlockScaleX = 1.0f;
    public float BlockScaleY = 1.0f;
    //屏幕上 Block 实际宽高(当前)
    public float CurBlockWidth;
    public float CurBlockHeight;
    // Block 使用范围
    public int BlockXStart;
    public int BlockXEnd;
    public int BlockYStart;
    public int BlockYEnd;

    /// <summary>
    /// Per-row horizontal extent, indexed by row j, so the arrays have BlockCountY entries; a row
    /// with no used cell keeps the sentinels 999 and -1 set in Init.
    /// </summary>
    public int[] BlockXStartLine = new int[GameUtil.BlockCountY];
    public int[] BlockXEndLine = new int[GameUtil.BlockCountY];
    /// <summary>
    /// Per-column vertical extent, indexed by column i; filled the same way as the row arrays.
    /// </summary>
    public int[] BlockYStartLine = new int[GameUtil.BlockCountX];

    public int[] BlockYEndLine = new int[GameUtil.BlockCountX];

    protected float m_curGameFlowStartTime;


    //相关地图数据
    public StageData PlayingStageData;
    /// <summary>
    /// Sized to the whole grid, but Init only fills cells inside the used bounding box, so cells
    /// outside it stay null.
    /// </summary>
    public GridData[,] m_gridDatas;
    //Block
    protected CapBlock[,] m_blocks = new CapBlock[GameUtil.BlockCountX, GameUtil.BlockCountY];

    //计时炸弹
    public int TimeBombCount;
    //hazelnut.cs：松果数量
    public int NutCount;

    //红包
    public int createYPoint;

    public int SandCount = 0;             //沙子格子数量
    public int BoxCount;          //巧克力格子数量
    public int BlockStepCount;    //积木数量
    public int RoundStoneCount = 0;      //煤球数量（？）
    // Block 实际使用范围宽高
    public int BlockAreaWidth { get; private set; }
    public int BlockAreaHeight { get; private set; }
    // 飞行中的步数，（主要用来检测死图）

    protected int m_flyingStep = 0;

    //引用的其他类
    protected TGameFlow m_gameFlow;
    protected GameRune m_gameRune;
    protected DropLogic m_dropLogic;
    protected MyRandom m_random;
    // 特殊块的重生恢复机制
    protected GameSpecialLayerPool m_gameSpecialLayerPool;

    //GamePool
    public GamePool m_gamePool = new GamePool();

    //GameStat
    protected GameStat m_gameStat = new GameStat();

    /// <summary>
    /// Each helper gets this board, so they share its block and stage state.
    /// </summary>
    public BlockArea()
    {
        m_gridDatas = new GridData[GameUtil.BlockCountX, GameUtil.BlockCountY];
        m_gameRune = new GameRune(this);
        m_dropLogic = new DropLogic(this);
        m_gameSpecialLayerPool = new GameSpecialLayerPool(this);
    }

    public virtual void InitSingleton() { }

    /// <summary>
    /// Scans GlobalVars.CurStageData.GridData three times, for the overall bounding box, the extent
    /// of each row and the extent of each column, with nonzero meaning the cell is used. Example:
    /// if only columns 2..6 and rows 1..8 are used, BlockXStart=2, BlockXEnd=6, BlockAreaWidth=5
    /// and BlockAreaHeight=8. If no cell is used, the 999/-1 sentinels remain, the width comes out
    /// negative and no GridData is allocated.
    /// </summary>
    public virtual void Init()
    {

        LocalUser.Current.GameStatistics.GetStageStatistics().StartPlay();

        CurBlockWidth = GameUtil.BlockWidth;
        CurBlockHeight = GameUtil.BlockHeight;

        BlockXStart = 999;
        BlockXEnd = -1;
        BlockYStart = 999;
        BlockYEnd = -1;
        for (int i = 0; i < GameUtil.BlockCountX; ++i)
        {
            for (int j = 0; j < GameUtil.BlockCountY; j++)
            {
                if (GlobalVars.CurStageData.GridData[i, j] != 0)
                {
                    if (i < BlockXStart) BlockXStart = i;
                    if (i > BlockXEnd) BlockXEnd = i;
                    if (j < BlockYStart) BlockYStart = j;
                    if (j > BlockYEnd) BlockYEnd = j;
                }
            }
        }

        for (int j = 0; j < GameUtil.BlockCountY; j++)
        {
            int XStart = 999;
            int XEnd = -1;
            for (int i = 0; i < GameUtil.BlockCountX; ++i)
            {
                if (GlobalVars.CurStageData.GridData[i, j] != 0)
                {
                    if (i < XStart) XStart = i;
                    if (i > XEnd) XEnd = i;
                }
            }
            BlockXStartLine[j] = XStart;
            BlockXEndLine[j] = XEnd;
        }

        for (int i = 0; i < GameUtil.BlockCountX; ++i)
        {
            int YStart = 999;
            int YEnd = -1;
            for (int j = 0; j < GameUtil.BlockCountY; j++)
            {
                if (GlobalVars.CurStageData.GridData[i, j] != 0)
                {
                    if (j < YStart) YStart = j;
                    if (j > YEnd) YEnd = j;
                }
            }
            BlockYStartLine[i] = YStart;
            BlockYEndLine[i] = YEnd;
        }
        BlockAreaWidth = BlockXEnd + 1 - BlockXStart;
        BlockAreaHeight = BlockYEnd + 1 - BlockYStart;

        for (int i = BlockXStart; i <= BlockXEnd; ++i)
        {
            for (int j = BlockYStart; j <= BlockYEnd; j++)
            {
                m_gridDatas[i, j] = new GridData();
            }
        }

        // 游戏状态开始未开始状态
        SetGameFlow(TGameFlow.EGameState_UnStart);

        m_gameSpecialLayerPool.Init();
    }

    public virtual void ClearLogic(bool RestartEffectClear = false)
    {
        m_flyingStep = 0;
    }


    /// <summary>
    /// Every call restarts m_curGameFlowStartTime. Only entering Playing also stamps dropEndTime in
    /// the stats.
    /// </summary>
    public void SetGameFlow(TGameFlow flow)
    {
        if (flow == TGameFlow.EGameState_Playing)
        {
            m_gameStat.dropEndTime = Timer.GetGameTimeSinceStartUp();
        }
        m_gameFlow = flow;
        m_curGameFlowStartTime = Timer.GetGameTimeSinceStartUp();
    }

    public TGameFlow GetGameFlow()
    {
        return m_gameFlow;
    }

    public void ChangeDroppingCount(int i)
    {
        m_dropLogic.ChangeDroppingCount(i);
    }

    public void ChangeEatingCount(int i)
    {
        m_dropLogic.ChangeEatingCount(i);
    }

    public bool HasDropingOrEating()
    {
        return m_dropLogic.HasDropingOrEating();
    }

    public float GetGameTimeSinceStartUp()
    {
        return Timer.GetGameTimeSinceStartUp();
    }

    public void AddEatBlock(TBlockColor color)
    {
        m_gamePool.AddEatBlock(color);
    }

    /// <summary>
    /// Discards the coordinates; see the overload below.
    /// </summary>
    public CapBlock GetBombOrRainbow()
    {
        int x = 0; int y = 0;
        return GetBombOrRainbow(out x, out y);
    }

    /// <summary>
    /// Scans row by row (j outer, i inner) and returns the first block that is a rainbow
    /// (EatAColor) or a bomb, skipping box and cream cells. It leaves x and y at -1 and returns
    /// null when none is found.
    /// </summary>
    public CapBlock GetBombOrRainbow(out int x, out int y)
    {
        x = -1; y = -1;
        for (int j = BlockYStart; j <= BlockYEnd; j++)
        {
            for (int i = BlockXStart; i <= BlockXEnd; i++)
            {
                CapBlock o = m_blocks[i, j];
                if (o == null) continue;
                if (PlayingStageData.BoxMap[i, j] > 0) continue;
                if (PlayingStageData.CreamMap[i, j] > 0) continue;
                if (o.color == TBlockColor.EatAColor || o.IsBomb())
                {
                    x = i; y = j;
                    return o;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same row-by-row scan, but returns the first bomb that is neither on a locked stage cell nor
    /// carrying a special layer.
    /// </summary>
    public CapBlock GetBombNoSpecialState()
    {
        for (int j = BlockYStart; j <= BlockYEnd; j++)
        {
            for (int i = BlockXStart; i <= BlockXEnd; i++)
            {
                if (PlayingStageData.IsLocked(i, j)) continue;
                CapBlock o = m_blocks[i, j];
                if (o == null) continue;
                if (o.IsBomb() == false) continue;
                if (o.HasSpecialLayer()) continue;
                return o;
            }
        }
        return null;
    }

    /// <summary>
    /// Reads the block's own CurState, which RefreshBlockLockedState keeps in line with the stage
    /// lock map; an empty cell counts as unlocked.
    /// </summary>
    public bool IsLocked(int x, int y)
    {
        return m_blocks[x, y] != null && m_blocks[x, y].CurState == BlockState.Locked;
    }

    /// <summary>
    /// A locked cell is always hammerable. With no power-down, a plain block is hammerable unless
    /// it is Fruit. Listed power-downs (color, flower, cover, multicolor and the wild beast range)
    /// are hammerable. Anything else is not, and that includes an empty cell with no power-down.
    /// </summary>
    public bool CanHammerEat(Position pos)
    {
        if (PlayingStageData.IsLocked(pos.x, pos.y))
        {
            return true;
        }
        PowerDownEnum powerdown = PlayingStageData.GetPowerDown(pos.x, pos.y);
        if (powerdown == PowerDownEnum.None && m_blocks[pos.x, pos.y] != null)
        {
            if (m_blocks[pos.x, pos.y].color == TBlockColor.Fruit)
                return false;
            else
                return true;
        }
        else if (powerdown >= PowerDownEnum.Color1 && powerdown <= PowerDownEnum.Color6)
        {
            return true;
        }
        else if (powerdown == PowerDownEnum.Flower)
        {
            return true;
        }
        else if (powerdown >= PowerDownEnum.CoverPower1 && powerdown <= PowerDownEnum.CoverPower6)
        {
            return true;
        }
        else if (powerdown == PowerDownEnum.MultiColor)
        {
            return true;
        }
        else if (powerdown >= PowerDownEnum.WildBeastStrong1 && powerdown <= PowerDownEnum.WildBeastStrong2)
        {
            return true;
        }

        return false;
    }

    protected void RefreshBlockLockedState(int x, int y)
    {
        if (m_blocks[x, y] != null)
        {
            if (PlayingStageData.IsLocked(x, y))
            {
                m_blocks[x, y].CurState = BlockState.Locked;
            }
            else
            {
                m_blocks[x, y].CurState = BlockState.Normal;
            }
        }
    }

    /// <summary>
    /// Cream may spread only onto an on-grid, unlocked cell with no power-down that holds a block
    /// other than Fruit, a nut or a Step block.
    /// </summary>
    public bool CanCreamGrow(Position p)
    {
        if (GameUtil.CheckPosAvailable(p) == false) return false;
        if (PlayingStageData.IsLocked(p.x, p.y)) return false;
        if (PlayingStageData.GetPowerDown(p.x, p.y) != PowerDownEnum.None) return false;

        LogicBlock block = m_blocks[p.x, p.y];
        if (block == null) return false;

        if (block.color == TBlockColor.Fruit)
            return false;
        if (block.IsNut())
            return false;
        if (block.color == TBlockColor.Step)
            return false;

        return true;
    }

    public LogicBlock GetBlock(int x, int y)
    {
        return m_blocks[x, y];
    }

    public LogicBlock GetBlockInArea(int x, int y)
    {
        if (GameUtil.CheckPosAvailable(x, y) == false)
        {
            return null;
        }

        return m_blocks[x, y];
    }

    /// <summary>
    /// Stores through a cast to CapBlock, so a non-null block of another LogicBlock type throws
    /// InvalidCastException.
    /// </summary>
    public void SetBlock(int x, int y, LogicBlock block)
    {
        m_blocks[x, y] = (CapBlock)block;
    }

    public virtual bool CreateBlock(int x, int y, bool avoidLine, int inVisibleBeforeY = -1, bool fixedblock = false, bool isinit = false)
    {
        // In Derived Class
        return false;
    }

    public virtual void RefreshBlockPos(Position p)
    {
        // In Derived Class
    }

    public bool CheckEatLine(Position position, Position[] allEatBlockPos)
    {
        TBlockColor color;
        Position PosToGenSpecial;
        int maxCount, sameColorCount;
        return CheckEatLine(position, allEatBlockPos, out color, out PosToGenSpecial, out maxCount, out sameColorCount);
    }

    /// <summary>
    /// True only when a line forms and the merged match holds at least four cells.
    /// </summary>
    public bool CheckGenBomb(Position position, Position[] allEatBlockPos)
    {
        TBlockColor color;
        Position PosToGenSpecial;
        int maxCount, sameColorCount;
        bool check = CheckEatLine(position, allEatBlockPos, out color, out PosToGenSpecial, out maxCount, out sameColorCount);
        if (check)
            return sameColorCount >= 4;//4 or more can gen bomb
        return false;
    }

    /// <summary>
    /// Scratch buffer reused on every CheckEatLine call; it holds one axis run, with the start
    /// position at index 0.
    /// </summary>
    Position[] eatBlockPos = new Position[30];//暂定30个方块的一条消除组合方式

    //return true if can generate a special item
    public bool CheckEatLine(Position position, Position[] allEatBlockPos, out TBlockColor genColor, out Position posToGenSpecial, out int maxCountInSameDir, out int sameColorCount)
    {
        //inital return value
        genColor = TBlockColor.None;
        posToGenSpecial = Position.UnAvailablePos;
        maxCountInSameDir = 1;
        sameColorCount = 1;

        int count = 1;
        eatBlockPos[0] = position;
        allEatBlockPos[0] = position;
        int countLargeThan3 = 1;//連成線block的數量, 從基準點開始計算

        TBlockColor blockColor = GetBlockColor(position);
        // A chameleon cover power-down skips the color range check, so such a cell is matched by
        // whatever color GetBlockColor reports.
        if (GameLogic.Singleton.PlayingStageData.PowerDownData[position.x, position.y] != (int)PowerDownEnum.Special_ChameleonCover)
        {
            if (blockColor > TBlockColor.Block6 || blockColor == TBlockColor.None)
            {
                return false;
            }
        }

        bool[] res = new bool[4];
        Position p;
        for (TDirection dir = TDirection.EDir_Up; dir <= TDirection.EDir_Right; ++dir)
        {
            count = 1;
            p = position;
            while (true)
            {
                p = GameUtil.GoTo(p, dir, 1);
                if (IsSameColor(p, blockColor) == false)
                {
                    break;
                }
                res[(int)dir] = true;
                eatBlockPos[count] = p; count++;
            }
            p = position;
            TDirection oppositeDir = GameUtil.GetOtherDirection(dir);
            while (true)
            {

                p = GameUtil.GoTo(p, oppositeDir, 1);
                if (IsSameColor(p, blockColor) == false)
                {
                    break;
                }
                res[(int)oppositeDir] = true;
                eatBlockPos[count] = p; count++;
            }
            //目前找出来最多同方向的Block数量
            if (count > maxCountInSameDir)
            {
                maxCountInSameDir = count;
            }
            //if there is 3/4/5/6/7 block in a line, then it can eat else no eat
            if (count >= 3)
            {
                for (int i = 1; i < count; ++i)
                {
                    allEatBlockPos[i + sameColorCount - 1] = eatBlockPos[i];
                    countLargeThan3 = i + sameColorCount;
                }
                sameColorCount += (count - 1);
            }
        }

        // No run reached three, so nothing is eaten and no bomb color is chosen.
        if (maxCountInSameDir < 3) return false;

        // Total merged size picks the bomb tier: 4→Bomb1, 5→Bomb2, 6→Bomb3, 7 or more→Bomb4;
        // exactly 3 leaves genColor None.
        if (countLargeThan3 == 4)
            genColor = TBlockColor.Bomb1;
        else if (countLargeThan3 == 5)
            genColor = TBlockColor.Bomb2;
        else if (countLargeThan3 == 6)
            genColor = TBlockColor.Bomb3;
        else if (countLargeThan3 >= 7)
            genColor = TBlockColor.Bomb4;

        sameColorCount = countLargeThan3;
        LogicBlock block = m_blocks[position.x, position.y];
        // The bomb goes on the start cell when that cell is unlocked and its block allows it;
        // otherwise the first eligible cell of the match in gathered order is used. If none
        // qualifies, posToGenSpecial stays UnAvailablePos.
        if (genColor != TBlockColor.None && block != null)
        {
            if (PlayingStageData.IsLocked(position.x, position.y) == false
                && block.CanGenerateBomb())
            {//如果位置可以用
                posToGenSpecial = position;
            }
            else
            {//否则尝试换一个位置
                for (int i = 0; i < sameColorCount; i++)
                {
                    block = m_blocks[allEatBlockPos[i].x, allEatBlockPos[i].y];
                    if (PlayingStageData.IsLocked(allEatBlockPos[i].x, allEatBlockPos[i].y) == false
                        && block.CanGenerateBomb())
                    {
                        posToGenSpecial = allEatBlockPos[i];
                        break;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Box and cream cells report None, which hides their block from matching and from IsSameColor.
    /// </summary>
    public TBlockColor GetBlockColor(Position p)
    {
        if (GameUtil.CheckPosAvailable(p) == false || m_blocks[p.x, p.y] == null)
        {
            return TBlockColor.None;
        }

        if (PlayingStageData.BoxMap[p.x, p.y] > 0) //如果是巧克力，返回空
        {
            return TBlockColor.None;
        }

        if (PlayingStageData.CreamMap[p.x, p.y] > 0) //如果是奶油，返回空
        {
            return TBlockColor.None;
        }
        return m_blocks[p.x, p.y].GetBlockColor();
    }

    /// <summary>
    /// None never matches, so a walk stops at empty, off-grid, box and cream cells.
    /// </summary>
    public bool IsSameColor(Position p, TBlockColor color)
    {
        return (color != TBlockColor.None && color == GetBlockColor(p));
    }

    /// <summary>
    /// Quick form of the line test: it returns true as soon as any run through the position reaches
    /// three, without gathering positions. Colors from Bomb1 upward never form a line.
    /// </summary>
    public bool IsHaveLine(Position position)
    {

        int count = 1;

        TBlockColor blockColor = GetBlockColor(position);
        if (blockColor >= TBlockColor.Bomb1)
        {
            return false;
        }

        bool[] res = new bool[4];
        Position p;
        for (TDirection dir = TDirection.EDir_Up; dir <= TDirection.EDir_Right; ++dir)
        {
            // Count is reset per direction but shared by both walks, so two matches on one side
            // plus one on the other also reach three.
            count = 1;
            p = position;
            while (true)
            {
                p = GameUtil.GoTo(p, dir, 1);
                if (IsSameColor(p, blockColor) == false)
                {
                    break;
                }
                res[(int)dir] = true;
                count++;
                //if there is 3/4/5/6/7 block in a line, then it can eat else no eat
                if (count >= 3)
                {
                    return true;
                }
            }
            p = position;
            TDirection oppositeDir = GameUtil.GetOtherDirection(dir);
            while (true)
            {

                p = GameUtil.GoTo(p, oppositeDir, 1);
                if (IsSameColor(p, blockColor) == false)
                {
                    break;
                }
                res[(int)oppositeDir] = true;
                count++;
                //if there is 3/4/5/6/7 block in a line, then it can eat else no eat
                if (count >= 3)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Shows or hides the block's GameObject when a box or cream covers or leaves the cell, and
    /// then resyncs its lock state from the stage map.
    /// </summary>
    public void SetBlockBoxOrCreamState(int x, int y, bool active)
    {
        if (m_blocks[x, y] != null)
        {
            m_blocks[x, y].transform.gameObject.SetActive(active);
            RefreshBlockLockedState(x, y);
        }
    }

    // 检查limit是否到达上限
    public bool CheckLimit()
    {
        // Applies only when the stage has a step limit. Steps still in flight are added to the
        // remaining steps, so with 0 steps left and 1 in flight this returns false until that step
        // lands.
        if (GlobalVars.CurStageData.StepLimit > 0
            && PlayingStageData.StepLimit + m_flyingStep == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A locked stage cell or an empty cell is never selectable; otherwise the block decides for
    /// itself.
    /// </summary>
    public bool CanSelect(int x, int y)//检查是否可选（被锁）
    {
        if (PlayingStageData.IsLocked(x, y))
        {
            return false;
        }

        if (m_blocks[x, y] != null)
        {
            return m_blocks[x, y].SelectAble();
        }
        return false;
    }

    /// <summary>
    /// Rainbow eating needs a plain cell (no power-down, box or cream) holding a block that is not
    /// Fruit or a rainbow and whose state is Normal or Locked.
    /// </summary>
    public bool CanRainbowEat(int x, int y)
    {
        PowerDownEnum powerdown = PlayingStageData.GetPowerDown(x, y);
        if (powerdown != PowerDownEnum.None
            || PlayingStageData.BoxMap[x, y] > 0
            || PlayingStageData.CreamMap[x, y] > 0)
        {
            return false;
        }

        LogicBlock block = m_blocks[x, y];
        if (block == null) return false;
        if (block.color == TBlockColor.Fruit) return false;
        if (block.CurState != BlockState.Normal && block.CurState != BlockState.Locked) return false;
        if (block.color == TBlockColor.EatAColor) return false;

        return true;
    }

    #region candy special
    /// <summary>
    /// Gathers every occupied cell in the bounding box, column by column (i outer).
    /// </summary>
    List<Position> GetAvailableBlockPosList()
    {
        List<Position> availablePosList = new List<Position>();
        for (int i = BlockXStart; i <= BlockXEnd; ++i)
        {
            for (int j = BlockYStart; j <= BlockYEnd; j++)
            {
                if (m_blocks[i, j] != null)
                {
                    availablePosList.Add(new Position(i, j));//准备好候选数据
                }
            }
        }
        return availablePosList;
    }

    /// <summary>
    /// Candidates are unlocked normal blocks with no special layer. A random value is always drawn,
    /// and UnAvailablePos is returned when there are no candidates.
    /// </summary>
    public Position FindPregameItemRandPos()
    {
        List<Position> availablePosList = GetAvailableBlockPosList();
        List<Position> candidatePos = new List<Position>();

        for (int i = 0; i < availablePosList.Count; i++)
        {
            if (PlayingStageData.IsLocked(availablePosList[i].x, availablePosList[i].y)) continue;//去掉锁住的
            LogicBlock block = m_blocks[availablePosList[i].x, availablePosList[i].y];
            if (block.IsNormalBlock()//去掉不能有特殊层的
                && (!block.HasSpecialLayer()))
            {
                candidatePos.Add(availablePosList[i]);
            }
        }

        int randValue = m_random.Next();

        if (candidatePos.Count == 0) return Position.UnAvailablePos;//没有候选内容

        return candidatePos[randValue % candidatePos.Count];
    }

    /// <summary>
    /// Candidates are unlocked normal blocks with no special layer and a color other than
    /// excludeColor. Picks are made without replacement: each chosen position is removed, so
    /// results never repeat. Example: with 5 candidates and count=3 it returns 3 distinct cells;
    /// with count=8 it returns all 5 in random order; with none it returns an empty array and draws
    /// nothing.
    /// </summary>
    protected Position[] FindMilkShootRandPos(TBlockColor excludeColor, int count)
    {
        List<Position> availablePosList = GetAvailableBlockPosList();
        List<Position> pos = new List<Position>();

        for (int i = 0; i < availablePosList.Count; i++)
        {
            if (PlayingStageData.IsLocked(availablePosList[i].x, availablePosList[i].y)) continue;//去掉锁住的
            LogicBlock block = m_blocks[availablePosList[i].x, availablePosList[i].y];
            if (block.IsNormalBlock()//去掉不能有特殊层的
                && (!block.HasSpecialLayer())
                && block.color != excludeColor)
            {
                pos.Add(availablePosList[i]);
            }
        }

        Position[] result = new Position[count >= pos.Count ? pos.Count : count];

        for (int i = 0; i < result.Length; i++)
        {
            int rand = (m_random.Next() % pos.Count);
            result[i] = pos[rand];
            pos.RemoveAt(rand);
        }
        return result;
    }
    #endregion

    /// <summary>
    /// The base version eats nothing and returns false.
    /// </summary>
    public virtual bool EatLine(Position position)
    {
        return false;
    }

}
