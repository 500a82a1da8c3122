/*
 * Holds a player's gameplay statistics: per-stage StageStatistics records for normal and riddle
 * stages, fixed-length counter lists, and scalar maxima and totals. Init must run before the
 * indexing methods. It replaces null lists with empty ones and pads each list to the length that
 * FinishedChallengeStage, AddEatBlock, PayGetGolds and the UsedItems slots rely on.
 * GetStageStatistics picks the record for the current mode and stage. Save writes the object held
 * in LocalUser.Current.GameStatistics to the DB as JSON.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

public class StatisticsData
{
    /// <summary>
    /// The JsonProperty attributes give each property a short key, such as "w" or "i1", so changing
    /// a key stops JSON written under the old key from mapping to that property.
    /// </summary>
    public class StageStatistics
    {
        /// <summary>
        /// Both item lists start empty, and UserItem pads them before it counts anything.
        /// </summary>
        public StageStatistics()
        {
            Items1 = new List<int>();
            Items2 = new List<int>();
        }
        /// <summary>
        /// 胜利次数
        /// </summary>
        [JsonProperty("w")]
        public int WinCount { get; set; }
        /// <summary>
        /// 失败次数
        /// </summary>
        [JsonProperty("f")]
        public int FaileCount { get; set; }
        /// <summary>
        /// 失败次数——第一次
        /// </summary>
        [JsonProperty("f1")]
        public int FaileCount1 { get; set; }
        [JsonProperty("f2")]
        public int FaileCount2 { get; set; }
        [JsonProperty("f3")]
        public int FaileCount3 { get; set; }
        [JsonProperty("f4")]
        public int FaileCount4 { get; set; }
        /// <summary>
        /// 退出次数
        /// </summary>
        [JsonProperty("q")]
        public int QuitCount { get; set; }
        /// <summary>
        /// 游戏成功或失败，累计时长
        /// </summary>
        [JsonProperty("p")]
        public int PlayTime { get; set; }
        /// <summary>
        /// 本关卡玩家总系消耗步数
        /// </summary>
        [JsonProperty("u")]
        public int UseSteps { get; set; }

        [JsonProperty("q1")]
        public int QuitStep { get; set; }

        /// <summary>
        /// 使用道具情况、关卡内道具，
        /// | 锤子 | 交换 | 彩虹 | 刷新 | 
        /// </summary>
        [JsonProperty("i1")]
        public List<int> Items1 { get; set; }
        /// <summary>
        /// 使用道具情况、战胜班长道具
        /// | 锤子 | 刷新 | 彩虹 | 交换 |
        /// </summary>
        [JsonProperty("i2")]
        public List<int> Items2 { get; set; }

        /// <summary>
        /// Stores the start time in whole seconds and overwrites any earlier PlayTime. EndPlay
        /// later turns this into a duration, so StartPlay must be called first.
        /// </summary>
        public void StartPlay()
        {
            PlayTime = (int)Time.realtimeSinceStartup;
        }

        public void EndPlay()
        {
            // Example: StartPlay at 120.7 s stores 120, and EndPlay at 185.2 s gives 185 - 120 =
            // 65 seconds.
            PlayTime = (int)Time.realtimeSinceStartup - PlayTime;
        }

        /// <summary>
        /// Counts one use of the item in the list for the current app flow. Normal and riddle games
        /// use Items1, challenge games use Items2, and any other flow counts nothing. An item with
        /// no matching branch is ignored.
        /// </summary>
        public void UserItem(PurchasedItem item)
        {
            // When Items1 is empty this appends 10 zeros, and an empty Items2 below gets 7, so
            // every slot index written later exists.
            if ( Items1.Count < 0xa )
            {
                for ( int i = 0; i < 0xa; ++i)
                {
                    Items1.Add( 0 );
                }
            }

            if( Items2.Count < 7 )
            {
                for( int i = 0; i < 7; ++i )
                {
                    Items2.Add( 0 );
                }
            }

            // Items1 slots: 0 hammer, 1 resort, 2 rainbow, 3 exchange, 4 plus step, 5 plus bomb
            // time, 6 plus bomb time and step, 7 plus color bomb, 8 pre-game eat color, 9 pre-game
            // bomb.
            if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || 
                GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle 
                )
            {
                if (item == PurchasedItem.ItemInGame_Hammer)
                {
                    ++Items1[0];
                }

                if (item == PurchasedItem.ItemInGame_Resort)
                {
                    ++Items1[1];
                }

                if (item == PurchasedItem.ItemInGame_Rainbow)
                {
                    ++Items1[2];
                }

                if (item == PurchasedItem.ItemInGame_Exchange)
                {
                    ++Items1[3];
                }

                if (item == PurchasedItem.ItemAfterGame_PlusStep)
                {
                    ++Items1[4];
                }

                if (item == PurchasedItem.ItemAfterGame_PlusBombTime)
                {
                    ++Items1[5];
                }

                if (item == PurchasedItem.ItemAfterGame_PlusBombTimeAndStep)
                {
                    ++Items1[6];
                }
                if ( item == PurchasedItem.ItemAfterGame_PlusColorbombNum )
                {
                    ++Items1[7];
                }
                if (item == PurchasedItem.ItemPreGame_AddEatColor)
                {
                    ++Items1[8];
                }
                if (item == PurchasedItem.ItemPreGame_AddBomb)
                {
                    ++Items1[9];
                }
            }
            else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
            {

                // Challenge games track only the first seven items, in the same slot order as
                // Items1. Color bomb and pre-game items are not counted in this flow.
                if (item == PurchasedItem.ItemInGame_Hammer)
                {
                    ++Items2[0];
                }

                if (item == PurchasedItem.ItemInGame_Resort)
                {
                    ++Items2[1];
                }

                if (item == PurchasedItem.ItemInGame_Rainbow)
                {
                    ++Items2[2];
                }

                if (item == PurchasedItem.ItemInGame_Exchange)
                {
                    ++Items2[3];
                }

                if (item == PurchasedItem.ItemAfterGame_PlusStep)
                {
                    ++Items2[4];
                }

                if (item == PurchasedItem.ItemAfterGame_PlusBombTime)
                {
                    ++Items2[5];
                }

                if (item == PurchasedItem.ItemAfterGame_PlusBombTimeAndStep)
                {
                    ++Items2[6];
                }
            }
        }
    }

    private List<int> m_unlockBoxHelps = new List<int>();
    private List<int> m_openBoxGolds = new List<int>();
    private List<StageStatistics> m_riddleStageDatas = new List<StageStatistics>();
    private List<StageStatistics> m_stagedatas = new List<StageStatistics>();
    private List<int> m_finishedStages = new List<int>();
    private List<int> m_totalEatBlocks = new List<int>();
    private List<int> m_payGetGolds = new List<int>();

    /// <summary>
    /// The list setters below accept null, so call Init after assigning them to restore empty,
    /// padded lists.
    /// </summary>
    public List<StageStatistics> Stages
    {
        get{
            return m_stagedatas;
        }

        set{
            m_stagedatas = value;
        }
    }

    public List<StageStatistics> RiddleStages
    {
        get{
            return m_riddleStageDatas;
        }

        set{
            m_riddleStageDatas = value;
        }
    }

    /// <summary>
    /// Indexed directly by challenge stage number, which runs from 0 to 5 once Init has padded the
    /// list.
    /// </summary>
    public List<int> ChallengeStageFinished
    {
        get{
            return m_finishedStages;
        }

        set{
            m_finishedStages = value;
        }
    }

    /// <summary>
    /// Indexed by block color value minus one through AddEatBlock.
    /// </summary>
    public List<int> TotalEatSomeBlocks
    {
        get{
            return m_totalEatBlocks;
        }

        set{
            m_totalEatBlocks = value;
        }
    }

    /// <summary>
    /// Fifteen gold totals, filled through PayGetGolds by slot index.
    /// </summary>
    public List<int> PayGolds
    {
        get{
            return m_payGetGolds;
        }

        set{
            m_payGetGolds = value;
        }
    }

    /// <summary>
    /// 最大连消数
    /// </summary>
    public int MaxCombo { get; set; }
    /// <summary>
    /// 最大单次触发蘑菇个数
    /// </summary>
    public int MaxOneStepEatMushroom { get; set; }
    /// <summary>
    /// 最大单次触发花个数
    /// </summary>
    public int MaxOneStepEatFlower { get; set; }
    /// <summary>
    /// 最大单次触发石头个数
    /// </summary>
    public int MaxOneStepEatStone { get; set; }
    /// <summary>
    /// 最大单次触发脚印窝个数
    /// </summary>
    public int MaxOneStepEatNest { get; set; }
    /// <summary>
    /// 最大单次触发冰
    /// </summary>
    public int MaxOneStepEatIce{ get; set; }
    /// <summary>
    /// 最大单次触发瓶子
    /// </summary>
    public int MaxOneStepEatBottle{ get; set; }
    /// <summary>
    /// 最大单次触发笼子
    /// </summary>
    public int MaxOneStepEatCage{ get; set; }
    /// <summary>
    /// 最大单次触发彩蛋
    /// </summary>
    public int MaxOneStepEatColorBomb{ get; set; }
    /// <summary>
    /// 最大单次触发奶油
    /// </summary>
    public int MaxOneStepEatCream{ get; set; }
    /// <summary>
    /// 最大单次触发时间炸弹
    /// </summary>
    public int MaxOneStepEatTimeBomb{ get; set; }
    /// <summary>
    /// 最二次游戏中最大使用锤子次数
    /// </summary>
    public int MaxUseHammerInGame { get; set; }
    /// <summary>
    /// 单次游戏中最大5步为0额外添加次数
    /// </summary>
    public int MaxUse5MoreStepInGame { get; set; }
    /// <summary>
    /// 单次游戏中步数为0
    /// </summary>
    public int LeftZeroStepInGame { get; set; }
    /// <summary>
    /// 是否已付费
    /// </summary>
    public bool HasPayment { get; set; }
    /// <summary>
    /// 上次总支付
    /// </summary>
    public int TotalCostGold { get; set; }
    /// <summary>
    /// 游戏过程中玩家总步数
    /// </summary>
    public int TotalMoveSteps { get; set; }
    /// <summary>
    /// 玩家总心消耗
    /// </summary>
    public int TotalUseHeart { get; set; }
    /// <summary>
    /// 宠物总能量消耗
    /// </summary>
    public int TotalusePetPoint { get; set; }
    /// <summary>
    /// 连续登录天数
    /// </summary>
    public int ContinuousLoginCount { get; set; }
    /// <summary>
    /// 宠物等效等级和
    /// </summary>
    public int PetTotalLevel { get; set; }
    /// <summary>
    /// 发心和送心的次数和
    /// </summary>
    public int TotalSentiment { get; set; }
    /// <summary>
    /// 送心的次数
    /// </summary>
    public int SendHeartCount { get; set; }
    /// <summary>
    /// 收心的次数
    /// </summary>
    public int GetHeartCount { get; set; }
    /// <summary>
    /// 删除朋友的频次
    /// </summary>
    public int DeleteFriendCount { get; set; }
    /// <summary>
    /// 次留人解锁格子药水
    /// </summary>
    public int UnLockBlockHelpCount { get; set; }
    /// <summary>
    /// 次留人解锁解锁器
    /// </summary>
    public int UnLockHelpCount { get; set; }
    /// <summary>
    /// 打开一个蛋的统计
    /// </summary>
    public List<int> UnLockBoxHelpCount 
    { 
        get{
            return m_unlockBoxHelps;
        }
        set{
            m_unlockBoxHelps = value;
        }
    }
    /// <summary>
    /// FB朋友数
    /// </summary>
    public int FriendCount { get; set; }
    /// <summary>
    /// 最高消耗额
    /// </summary>
    public float MaxPurchase { get; set; }
    /// <summary>
    /// 游戏中每种道具的使用次数（按编号）
    /// 索引对应	道具ID	道具名称	备注
    /// 1	2001	跳过
    /// 2	2002	我知道了
    /// 3	2003	使用道具
    /// 4	2004	药水
    /// 5	2005	隐藏
    /// 6	2006	返回首页
    /// 7	3001	锤子
    /// 8	3002	重置
    /// 9	3003	彩虹
    /// 10	3004	武器交换
    /// 11	4001	道具额外步数
    /// 12	4002	道具额外时间
    /// 13	4003	道具额外时间和步数
    /// 14	4004	道具添加彩蛋
    /// 15	5001	游戏加步数
    /// 16	5002	游戏加炸弹
    /// 17	5003	游戏中购买穿鞋
    /// 18	5004	游戏中购买秒糖
    /// 19	5005	游戏中购买炸弹棒
    /// 20	5006	游戏中买十字
    /// 21	6001	宝箱内的秒糖发射器
    /// 22	6002	宝箱内的加步
    /// 23	6003	宝箱内的加炸弹
    /// 24	6004	宝箱内的加十字
    /// 25	6005	宝箱内的加穿鞋
    /// 26	7001	/
    /// 27	7002	/
    /// 28	7003	/
    /// 29	11001	/
    /// </summary>
    public List<int> UsedItems { get; set; }
    /// <summary>
    /// 失败三次使用加步道具次数
    /// </summary>
    public int UseAddStepItemAfterFail3Times { get; set; }
    /// <summary>
    /// 失败三次使用金币购买道具次数
    /// </summary>
    public int UseGoldAfterFail3Times { get; set; }
    /// <summary>
    /// 失败三次用体力加步数的次数
    /// </summary>
    public int Failed3TimesWithItemCount { get; set; }
    /// <summary>
    /// 失败三次用钱加步数的次数
    /// </summary>
    public int Failed3TimesWithGoldCount { get; set; }
    /// <summary>
    /// 使用道具-上次体力为0当前仍不使用
    /// </summary>
    public int DontUseHeartItemWhenNoHeart { get; set; }
    /// <summary>
    /// 花金币-上次体力为0当前仍不使用
    /// </summary>
    public int DontUseGoldWhenNoHeart { get; set; }
    /// <summary>
    /// 体力为0玩家通过道具花体力的次数
    /// </summary>
    public int NoHeartWithItemCount { get; set; }
    /// <summary>
    /// 体力为0玩家用金币购买的体力次数
    /// </summary>
    public int NoHeartWithCoinsCount { get; set; }
    /// <summary>
    /// 历史最高关卡
    /// </summary>
    public int FinishedStage { get; set; }


    /// <summary>
    /// Padding only appends zeros up to a target length. Existing counts are kept, and lists
    /// already longer than the target are left as they are.
    /// </summary>
    public void Init()
    {
        if (m_totalEatBlocks == null)
        {
            m_totalEatBlocks = new List<int> ();
        }

        if( m_finishedStages == null )
        {
            m_finishedStages = new List<int> ();
        }

        if (m_payGetGolds == null)
        {
            m_payGetGolds = new List<int> ();
        }

        if( UsedItems == null )
        {
            UsedItems = new List<int> ();
        }

        if (m_stagedatas == null)
        {
            m_stagedatas = new List<StageStatistics>();
        }

        if (m_riddleStageDatas == null)
        {
            m_riddleStageDatas = new List<StageStatistics>();
        }

        if (m_openBoxGolds == null)
        {
            m_openBoxGolds = new List<int>();
        }

        // The loop runs for i from 1 to 44 and appends while Count <= i, so an empty list ends
        // with 44 entries, indices 0 to 43. These match color values 1 to 44 in AddEatBlock.
        int blockColorCount = 45;

        for ( int i = 1; i < blockColorCount; ++i )
        {
            if (m_totalEatBlocks.Count <= i)
            {
                m_totalEatBlocks.Add(0);
            }
        }

        // Pads UsedItems to 29 entries, indices 0 to 28.
        int usedItemcount = 29;
        for (int j = 0; j < usedItemcount; ++j)
        {
            if (UsedItems.Count <= j)
            {
                UsedItems.Add(0);
            }
        }

        // Six challenge stage counters, used by FinishedChallengeStage.
        for ( int i = 0; i < 6; ++i )
        {
            if( m_finishedStages.Count <= i )
            {
                m_finishedStages.Add( 0 );
            }
        }

        // Fifteen pay slots, used by PayGetGolds.
        for( int i = 0; i < 15; ++i )
        {
            if (m_payGetGolds.Count <= i)
            {
                m_payGetGolds.Add(0);
            }
        }

        // The stage record counts follow LocalUser.Current's available stage count and
        // RiddleManager's riddle count. Both must be ready when Init runs.
        while (m_stagedatas.Count < LocalUser.Current.StageAvailableCount)
        {
            m_stagedatas.Add(new StageStatistics());
        }

        while (m_riddleStageDatas.Count < RiddleManager.Singleton.GetRiddleTotoalCount())
        {
            m_riddleStageDatas.Add(new StageStatistics());
        }

        int openBoxCount = RiddleManager.Singleton.GetRiddleTotoalCount() * 0;
        while (m_openBoxGolds.Count < openBoxCount)
        {
            m_openBoxGolds.Add(0);
        }

        while (m_unlockBoxHelps.Count < openBoxCount)
        {
            m_unlockBoxHelps.Add(0);
        }
    }

    /// <summary>
    /// Returns the record to update for the current stage. Outside riddle mode it grows the stage
    /// list when it is shorter than the available stage count and uses GlobalVars.CurStageNum as a
    /// 1-based index. In riddle mode it uses RiddleManager's CurStageNum the same way on the riddle
    /// list.
    /// </summary>
    public StageStatistics GetStageStatistics()
    {
        if (GlobalVars.CurAppFlow != TAppFlow.GameMode_Riddle)
        {
            if (m_stagedatas.Count < LocalUser.Current.StageAvailableCount)
            {
                for (int i = 0; i <= LocalUser.Current.StageAvailableCount - m_stagedatas.Count; ++i)
                {
                    m_stagedatas.Add(new StageStatistics());
                }
            }
            // A stage number outside 1..Count gets a fresh record that is not stored in the list,
            // so anything written to it is not kept. Example: CurStageNum 0 returns a detached
            // record, while CurStageNum 3 returns m_stagedatas[2].
            if (GlobalVars.CurStageNum <= 0 || GlobalVars.CurStageNum > m_stagedatas.Count)
            {
                return new StageStatistics();
            }
            return m_stagedatas[GlobalVars.CurStageNum - 1];
        }
        else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
        {
            if (m_riddleStageDatas.Count < RiddleManager.Singleton.GetRiddleTotoalCount())
            {
                for (int i = 0; i <= RiddleManager.Singleton.GetRiddleTotoalCount() - m_riddleStageDatas.Count; ++i)
                {
                    m_riddleStageDatas.Add(new StageStatistics());
                }
            }
            // This index has no range check, so RiddleManager's CurStageNum must be from 1 up to
            // the list's count.
            return m_riddleStageDatas[RiddleManager.Singleton.CurStageNum - 1];
        }

        return new StageStatistics();
    }

    /// <summary>
    /// 完成挑战模式逻辑
    /// </summary>
    /// <param name="stage">第几关</param>
    public void FinishedChallengeStage(int stage)
    {
        // stage is a 0-based index, so with Init's six entries the valid values are 0 to 5.
        m_finishedStages[stage]++;
    }

    public void AddEatBlock(TBlockColor color, int count = 1)
    {
        // Colors are shifted down by one: a color whose enum value is 1 adds to index 0. After
        // Init, color values must be from 1 to 44.
        m_totalEatBlocks[(int)color - 1] += count;
    }

    public void PayGetGolds( int index, int gold )
    {
        // Zero and negative amounts are ignored. After Init, index must be from 0 to 14.
        if( gold > 0 )
        {
            m_payGetGolds[index] += gold;
        }
    }

    public void Save()
    {
        // Serializes LocalUser.Current.GameStatistics rather than this instance, using
        // Newtonsoft.Json, under the DB key "GameStatistics". Nothing is written while that object
        // is null.
        if (LocalUser.Current.GameStatistics == null)
        {
            return;
        }
        DB.SetString("GameStatistics", JsonConvert.SerializeObject(LocalUser.Current.GameStatistics));
    }
}
