using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Game configuration. The item, pack, gift and hard-stage tables load on first use; the score
/// tables and the level map load when the application calls LoadHardScores, LoadPayScores and
/// LoadLevelMap. Tables are Resources/Config/&lt;name&gt;.txt, one row a line, TAB between columns.
/// </summary>
public class CapsConfig
{
    public static CapsConfig Instance = new CapsConfig();

    public static float BombEffectInterval;
    public static float[] MapAreaEndPoszArray;
    public static string ResortInEffect = "ResortInEffect";
    public static string AddSpecialEffect = "AddSpecialEffect";
    public static float GridFlashTime = 0.5f;
    // Counted from the level map's plain stage keys by LoadLevelMap.
    public static int TotalStageCount;

    // Indexed by (int)PurchasedItem; items without a row stay null.
    public static GameItem[] GameItems = LoadGameItems();
    // Indexed by (int)PurchasedItemPack, None included.
    public static GameItemPack[] GameItemPacks = LoadGameItemPacks();
    // No gift bags ship with this build.
    public static List<GiftBag> GiftBags = new List<GiftBag>();
    private static Dictionary<int, HardStage> m_hardStages = LoadHardStages();

    // Seconds for one heart to come back; VIP players wait VipReduceGetHeartTime less.
    private const int HeartInterval = 1800;

    public float EatTime = 0.3f;
    public int VipReduceGetHeartTime;
    // Cells per second for slides; straight drops cover DropSpeed*t + DropAcc*t*t cells.
    public float SlideSpeed = 8f;
    public float DropSpeed = 6f;
    public float DropAcc = 20f;
    public float GameSpeed = 1f;
    public int OpenDailyRewardsStageNum = 2;

    public Dictionary<HardScores, HardScoreItem> HardScoresMap = new Dictionary<HardScores, HardScoreItem>();
    public Dictionary<PayScores, PayScoreItem> PayScoresMap = new Dictionary<PayScores, PayScoreItem>();
    public Dictionary<string, LevelMapItem> LevelMap = new Dictionary<string, LevelMapItem>();

    public int GetHeartInterval
    {
        get { return HeartInterval - (LocalUser.Current.GetVipDays() >= 0 ? VipReduceGetHeartTime : 0); }
    }

    /// <summary>
    /// Calls onRow with the columns of each row of Resources/Config/&lt;name&gt;.txt, then onEnd.
    /// Blank lines and lines starting with "//" are skipped; a missing file has no rows.
    /// </summary>
    public static void LoadConfigFile(string name, Action<string[]> onRow, Action onEnd = null)
    {
        foreach (string rawLine in ResourceManager.Singleton.LoadTextFile("Config/" + name).Split('\n'))
        {
            string line = rawLine.TrimEnd('\r');
            if (line.Trim().Length == 0 || line.StartsWith("//"))
            {
                continue;
            }
            onRow(line.Split('\t'));
        }
        if (onEnd != null)
        {
            onEnd();
        }
    }

    /// <summary>
    /// "Type:Value[:ItemId[:TimeLimit]]" items separated by ';', e.g. "Gold:100;Item:2:ItemInGame_Hammer".
    /// </summary>
    public static GameRewards TranslateStrToRewards(string text)
    {
        GameRewards rewards = new GameRewards();
        foreach (string item in text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = item.Trim().Split(':');
            GameRewards.RewardValue reward = new GameRewards.RewardValue();
            reward.Type = (GameRewardType)Enum.Parse(typeof(GameRewardType), parts[0]);
            reward.Value = int.Parse(parts[1]);
            reward.ItemId = parts.Length > 2 ? (PurchasedItem)Enum.Parse(typeof(PurchasedItem), parts[2]) : PurchasedItem.None;
            if (parts.Length > 3)
            {
                reward.TimeLimit = int.Parse(parts[3]);
            }
            rewards.Items.Add(reward);
        }
        return rewards;
    }

    /// <summary>
    /// Comma-separated ints, e.g. "3,5" gives {3, 5}; "" gives an empty array.
    /// </summary>
    public static int[] ParseStringToIntArray(string text)
    {
        return Util.ParseStringToIntArray(text, new string[] { "," });
    }

    public static int[] LoadConfigArray(ConfigOperator config, string key)
    {
        return ParseStringToIntArray(config.GetStringValue(key));
    }

    /// <summary>
    /// The hard stage with this number, null when the stage is not hard.
    /// </summary>
    public static HardStage GetHardStage(int stageNum)
    {
        HardStage stage;
        return m_hardStages.TryGetValue(stageNum, out stage) ? stage : null;
    }

    // HardScores: name, val, valWhenRepeat, repeatAble (0/1).
    public void LoadHardScores()
    {
        LoadConfigFile("HardScores", values =>
        {
            HardScoreItem item = new HardScoreItem();
            item.val = ParseFloat(values[1]);
            item.valWhenRepeat = ParseFloat(values[2]);
            item.repeatAble = values[3] == "1";
            HardScoresMap[(HardScores)Enum.Parse(typeof(HardScores), values[0])] = item;
        });
    }

    // PayScores: name, val, valWhenRepeat, repeatAble (0/1).
    public void LoadPayScores()
    {
        LoadConfigFile("PayScores", values =>
        {
            PayScoreItem item = new PayScoreItem();
            item.val = ParseFloat(values[1]);
            item.valWhenRepeat = ParseFloat(values[2]);
            item.repeatAble = values[3] == "1";
            PayScoresMap[(PayScores)Enum.Parse(typeof(PayScores), values[0])] = item;
        });
    }

    // LevelMap: key ("N", or N with E/H and/or B/C), level file name, step change.
    public void LoadLevelMap()
    {
        LoadConfigFile("LevelMap", values =>
        {
            LevelMapItem item = new LevelMapItem();
            item.fileName = values[1];
            item.stepChange = int.Parse(values[2]);
            LevelMap[values[0]] = item;
        });
        TotalStageCount = 0;
        foreach (string key in LevelMap.Keys)
        {
            if (int.TryParse(key, out _))
            {
                TotalStageCount++;
            }
        }
    }

    // GameItems: item name, price, unlock num, unlock stage, is store (0/1), store order, bag order,
    // use in bag (0/1), time limit.
    private static GameItem[] LoadGameItems()
    {
        GameItem[] items = new GameItem[(int)PurchasedItem.None];
        LoadConfigFile("GameItems", values =>
        {
            GameItem item = new GameItem();
            item.Item = (PurchasedItem)Enum.Parse(typeof(PurchasedItem), values[0]);
            item.Price = int.Parse(values[1]);
            item.UnLockNum = int.Parse(values[2]);
            item.UnLockStage = int.Parse(values[3]);
            item.IsStore = values[4] == "1";
            item.StoreOrder = int.Parse(values[5]);
            item.BagOrder = int.Parse(values[6]);
            item.UseInBag = values[7] == "1";
            item.TimeLimit = int.Parse(values[8]);
            items[(int)item.Item] = item;
        });
        return items;
    }

    // GameItemPacks: pack name, pay index, price, coin, rewards.
    private static GameItemPack[] LoadGameItemPacks()
    {
        GameItemPack[] packs = new GameItemPack[(int)PurchasedItemPack.None + 1];
        LoadConfigFile("GameItemPacks", values =>
        {
            GameItemPack pack = new GameItemPack();
            pack.PayIndex = int.Parse(values[1]);
            pack.Price = ParseFloat(values[2]);
            pack.Coin = int.Parse(values[3]);
            pack.items = TranslateStrToRewards(values[4]);
            packs[(int)(PurchasedItemPack)Enum.Parse(typeof(PurchasedItemPack), values[0])] = pack;
        });
        return packs;
    }

    // HardStages: stage number, rewards.
    private static Dictionary<int, HardStage> LoadHardStages()
    {
        Dictionary<int, HardStage> stages = new Dictionary<int, HardStage>();
        LoadConfigFile("HardStages", values =>
        {
            HardStage stage = new HardStage();
            stage.StageNum = int.Parse(values[0]);
            stage.Rewards = TranslateStrToRewards(values[1]);
            stages[stage.StageNum] = stage;
        });
        return stages;
    }

    private static float ParseFloat(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
