/*
 * Holds one player's profile, progress and economy values as public fields; many are tagged with
 * CloudSyncFlag, which gives each a cloud key and upload and download modes. The static Current
 * instance is the copy that the level, gating and statistics methods read. Two running scores
 * adjust progress: a difficulty score and a pay score. Each one moves by config-driven deltas, is
 * persisted through DB, and is mapped onto level enums. VIP and daily-reward days are stored as
 * yy*10000+mm*100+dd integers. Sentiment targets and once-a-day flags are kept as strings in DB.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.Linq;

public class LocalUser
{
    #region data

    /// <summary>
    /// Every field in this group is marked UseClient for upload and UseServer for download. The
    /// cloud key, not the field name, is what identifies the value remotely.
    /// </summary>
    [CloudSyncFlag(CloudKey = "CastleMissionFinished_Server", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public string CastleMissionFinished_Server;
    [CloudSyncFlag(CloudKey = "CastleMissionUnlockingData", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public string CastleMissionUnlockingData;
    [CloudSyncFlag(CloudKey = "MemoryMissionFinished", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public string MemoryMissionFinished;

    [CloudSyncFlag(CloudKey = "CollectionCollected_Server", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public string CollectionCollected_Server;

    [CloudSyncFlag(CloudKey = "JungleClear_Server", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public string JungleClear_Server;
    [CloudSyncFlag(CloudKey = "JungleShow_Server", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public string JungleShow_Server;
    [CloudSyncFlag(CloudKey = "SelectMission_Server", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public string SelectMission_Server;

	[CloudSyncFlag(CloudKey = "BuildingGroupSelect_Server", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
	public string BuildingGroupSelect_Server;
    [CloudSyncFlag(CloudKey = "BuildingGroupUnlock_Server", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public string BuildingGroupUnlock_Server;
	[CloudSyncFlag(CloudKey = "BuildingUnlock_Server", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
	public string BuildingUnlock_Server;
    [CloudSyncFlag(CloudKey = "BuildingUnlockingBuildingGroup_Server", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public string BuildingUnlockingBuildingGroup_Server;

    [CloudSyncFlag(CloudKey = "CatName", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public string CatName;
    [CloudSyncFlag(CloudKey = "Star_Server", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public int Star_Server;
    [CloudSyncFlag(CloudKey = "Coins_Server", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public int Coins_Server;
    [CloudSyncFlag(CloudKey = "Items_Server", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public string Items_Server;

    //玩家头像id，数据类型，上传、下载
    [CloudSyncFlag(CloudKey = "HeadUrl", UploadMode = CloudSyncMode.Customer, DownloadMode = CloudSyncMode.Customer)]
    public string LocalHead = "1";
    //【宠物列表】
    [CloudSyncFlag(CloudKey = "Pets", UploadMode = CloudSyncMode.Customer, DownloadMode = CloudSyncMode.Customer)]
    public string Pets;
    //挑战-通关宠物队列
    [CloudSyncFlag(CloudKey = "PetInChallenge", UploadMode = CloudSyncMode.Customer, DownloadMode = CloudSyncMode.Customer)]
    public string PetsInChallenge;
   
    //【关卡数据】
    [CloudSyncFlag(CloudKey = "Archivements", UploadMode = CloudSyncMode.Customer, DownloadMode = CloudSyncMode.Customer)]
    public string ArchivementData;

    //【好感度】
    [CloudSyncFlag(CloudKey = "Sentiment", UploadMode = CloudSyncMode.Customer, DownloadMode = CloudSyncMode.Customer)]
    public int Sentiment;

    //时光星
    [CloudSyncFlag(CloudKey = "TotalStar", UploadMode = CloudSyncMode.Customer, DownloadMode = CloudSyncMode.Customer)]
    public int TotalStar;

    /// <summary>
    /// Set by InitStatisticsData, either from a JSON string or as a fresh object.
    /// </summary>
    public StatisticsData GameStatistics;

    /// <summary>
    /// Indexed by the integer value of the HardScores reason. A non-zero slot makes ChangeHardScore
    /// use valWhenRepeat. The array must be longer than the largest reason value, or the index
    /// throws and ChangeHardScore only logs the error.
    /// </summary>
    public int[] HardScoresCountArray; //以上量表部分使用，用来判断，该项对难度值设置的次数;前 1-18 对应 HardScores的值

    public int IAPTest_UseCoinsIn1_15;
    public int IAPTest_UseCoinsIn16_30;
    public int IAPTest_UseCoinsIn31_40;
    public int IAPTest_FailedCount1_15;
    public int IAPTest_FailedCount16_30;
    public int IAPTest_StepChange;

    public bool IAPTest_HideAd;

    /// <summary>
    /// Indexed by the integer value of the PayScores reason, the same way HardScoresCountArray is
    /// indexed in ChangeHardScore.
    /// </summary>
    public int[] PayScoresCountArray; //以上量表部分使用，用来判断，该项对难度值设置的次数;前 1-12 对应 PayScore的值

    /// <summary>
    /// This attribute sets only a key, so upload and download use the attribute's default modes.
    /// </summary>
    [CloudSyncFlag(CloudKey = "FinishedStageCount")]
    public int FinishedStageCount;
    [CloudSyncFlag(CloudKey = "NeedMoveHeadToNextStage")]
    public int NeedMoveHeadToNextStage;
    [CloudSyncFlag(CloudKey = "Stars")]
    public int[] StageStars;
    [CloudSyncFlag(CloudKey = "Scores")]
    public int[] StageScores;
    [CloudSyncFlag(CloudKey = "RiddleScores")]
    public int[] RiddleScores;
    [CloudSyncFlag(CloudKey = "RiddleStars")]
    public int[] RiddleStars;
    [CloudSyncFlag(CloudKey = "HasBuyGiftBags")]
    public int[] HasBuyGiftBags;
    [CloudSyncFlag(CloudKey = "ChallengeReputation")]
    public int Reputation;
    /// <summary>
    /// The cloud key differs from the field name, and both directions are marked UseClient.
    /// </summary>
    [CloudSyncFlag(CloudKey = "ChallengeFriendPoint", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseClient)]
    public int PetPoint;
    [CloudSyncFlag(CloudKey = "LoginGotRewardCount")]
    public int LoginGotRewardCount;
    [CloudSyncFlag(CloudKey = "CurrentMissionID")]
    public int CurMission;
    [CloudSyncFlag(CloudKey = "CurMissionProgress")]
    public int CurMissionProgress;
    /// <summary>
    /// Encoded as yy*10000+mm*100+dd, so yy=7, mm=11, dd=9 gives 71109. A value of 0 means no VIP
    /// is running, and GetVipDays returns -1.
    /// </summary>
    [CloudSyncFlag(CloudKey = "VipStartDay")]
    public int VipStartDay;
    [CloudSyncFlag(CloudKey = "VipRewardedDay")]
    public int VipRewardedDay;
    /// <summary>
    /// Used by CanGetDailyReward as a running count of claimed days.
    /// </summary>
    [CloudSyncFlag(CloudKey = "DailyRewardedDay")]
    public int DailyRewardedDay;
    public int Coins;
    /// <summary>
    /// Stored under the cloud key "Items", which is separate from Items_Server's key.
    /// </summary>
    [CloudSyncFlag(CloudKey = "Items", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseClient)]
    public string FreeItems;
    [CloudSyncFlag(CloudKey = "HasPassedChallenge")]
    public int[] HasPassedChallenge;
    [CloudSyncFlag(CloudKey = "RiddleProgress")]
    public int[] RiddleProgress;
    [CloudSyncFlag(CloudKey = "RiddleRewardProgress")]
    public int[] RiddleRewardProgress;
    [CloudSyncFlag(CloudKey = "ActivityLevelRewardGet")]
    public int[] ActivityLevelRewardGet;
    [CloudSyncFlag(CloudKey = "ActivityLevelStartTime")]
    public int ActivityLevelStartTime;
    [CloudSyncFlag(CloudKey = "ActivityPhoneFareProgress")]
    public int ActivityPhoneFareProgress;
    public int[] RiddleIsOpening;
    public int[] RiddleOpenCountDown;
    public int[] RiddleAskFriendCount;
    public string RiddleAskedHelpFriends;
    public int StageFTUEFinished;
    public int ContinuousLoginCount;
    /// <summary>
    /// Compared with ServerTime.DayOfYear in CheckEveryDayFlag, so it holds a day-of-year value
    /// from 1 to 366.
    /// </summary>
    public int LastLoginDay;
    public int LoginCountToday;
    public int LastLoginToServerDay;
    public int LoginToServerCountToday;
    public int CurStageNum;
    public long LastWatchChallengeVideoTick;
    public long LastWatchGiftTick;
    public long LastWatchFreeCoinsVideoTick;
    public long LastWatchHeartVideoTick;
    public int LastOpenChallengeUIDay;
    public int LastClickChallengeStartDay;
    public int TotalStep;
    [CloudSyncFlag(CloudKey = "CastleMissionProgress")]
    public int CastleMissionProgress = 1;
    /// <summary>
    /// Starts at 15. ChangeHardScore clamps it to 0..100, but only when a non-zero delta is
    /// applied.
    /// </summary>
    public float HardScore = 15f;
    /// <summary>
    /// Starts at 15. It is clamped only from below, at 0.
    /// </summary>
    public float PayScore = 15f;
    /// <summary>
    /// Gates several rules: above 12 it blocks hard-score reasons 2 to 18, above 100 it forces
    /// HardLevel.Normal, and below OpenDailyRewardsStageNum it suppresses the daily reward popup.
    /// </summary>
    [CloudSyncFlag(CloudKey = "AvailabeStage")]
    public int StageAvailableCount = 1;
    [CloudSyncFlag(CloudKey = "ChallengeTakePetCount")]
    public int ChallengeTakePetCount = 1;
    [CloudSyncFlag(CloudKey = "VipGetRewardDay")]
    public int VipGetRewardDay = -1;
    /// <summary>
    /// Uses the same yy*10000+mm*100+dd encoding as VipStartDay. The initial -1 is below any
    /// encoded day, so CanGetDailyReward takes its older-than-yesterday branch.
    /// </summary>
    [CloudSyncFlag(CloudKey = "DailyGetRewardDay")]
    public int DailyGetRewardDay = -1;

    #endregion

    //修改难度值
    public void ChangeHardScore(HardScores reason)
    {
        // The gate reads Current's stage count, not this instance's. Once more than 12 stages are
        // available, reasons 2 to 18 change neither the score nor the count.
        if (Current.StageAvailableCount > 12 && (int)reason >= 2 && (int)reason <= 18)
        {
            return;
        }
        // Any failure, such as a reason missing from HardScoresMap or an index past the array end,
        // is logged with the reason, and the rest of the update is skipped.
        try
        {
            float tempChange = 0f;
            // The first call for a reason uses val, and later calls use valWhenRepeat. With val 5
            // and valWhenRepeat 1, the score rises 5 and then 1 per call.
            if (HardScoresCountArray[(int)reason] != 0)//判断该项是否被调用过
            {
                tempChange = CapsConfig.Instance.HardScoresMap[reason].valWhenRepeat;
            }
            else
            {
                tempChange = CapsConfig.Instance.HardScoresMap[reason].val;
            }
            HardScore += tempChange;
            // The count grows and is saved even when the delta is zero.
            HardScoresCountArray[(int)reason]++;
            DB.SetIntArray("HardScoresCountArray", HardScoresCountArray);
            // The analytics event, the clamp and the save all run only for a non-zero delta.
            if (tempChange != 0)
            {
                if (GameEnviroment.Instance.EnableGA)
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("HardScore:" + reason.ToString(), tempChange);
                if (HardScore > 100)
                    HardScore = 100;
                if (HardScore < 0)
                    HardScore = 0;
                DB.SetFloat("HardScore", HardScore);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("hard score reason = " + reason + "  " + e.ToString());
        }
    }

    //修改付费度
    public void ChangePayScore(PayScores reason, int payScore = 0)
    {
        try
        {
            float tempChange = 0f;
            // An explicit non-zero payScore replaces the config lookup, while 0 selects the config
            // value. Either way the count increments, so a later config-driven call for the same
            // reason uses valWhenRepeat.
            if (payScore == 0)
            {
                if (PayScoresCountArray[(int)reason] != 0)//判断该项是否被调用过
                {
                    tempChange = CapsConfig.Instance.PayScoresMap[reason].valWhenRepeat;
                }
                else
                {
                    tempChange = CapsConfig.Instance.PayScoresMap[reason].val;
                }
            }
            else
            {
                tempChange = payScore;
            }
            
            PayScore += tempChange;
            PayScoresCountArray[(int)reason]++;
            DB.SetIntArray("PayScoresCountArray", PayScoresCountArray);
            if (tempChange != 0)
            {
                if (GameEnviroment.Instance.EnableGA)
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("PayScore:" + reason.ToString(), tempChange);
                // There is no upper bound here, unlike HardScore's cap of 100.
                if (PayScore < 0)
                    PayScore = 0;
                DB.SetFloat("PayScore", PayScore);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    public HardLevel GetHardLevel()
    {
        // Beyond 100 available stages, the level is always Normal whatever the score.
        if (Current.StageAvailableCount > 100)
        {
            return HardLevel.Normal;
        }
        // The checks run in order, so Master at 30 or more wins over Hard. With EasyScore val 10
        // and HardScore val 20: 9 gives Easy, 15 Normal, 25 Hard and 30 Master.
        if (Current.HardScore < CapsConfig.Instance.HardScoresMap[HardScores.EasyScore].val)
        {
            return HardLevel.Easy;
        }
        else if (Current.HardScore >= 30f)
        {
            return HardLevel.Master;
        }
        else if (Current.HardScore >= CapsConfig.Instance.HardScoresMap[HardScores.HardScore].val)
        {
            return HardLevel.Hard;
        }
        else
        {
            return HardLevel.Normal;
        }
    }

    public PayLevel GetPayLevel()
    {
        // The first strict-less-than test wins, assuming the config thresholds ascend. With 10, 20
        // and 30: 5 gives Miser, 10 Normal, 25 PayTrender and 30 Payer.
        if (Current.PayScore < CapsConfig.Instance.PayScoresMap[PayScores.MiserScore].val)
        {
            return PayLevel.Miser;
        }
        else if (Current.PayScore < CapsConfig.Instance.PayScoresMap[PayScores.NormalScore].val)
        {
            return PayLevel.Normal;
        }
        else if (Current.PayScore < CapsConfig.Instance.PayScoresMap[PayScores.PayTrendScore].val)
        {
            return PayLevel.PayTrender;
        }
        else
        {
            return PayLevel.Payer;
        }
    }

    public void EndVIP()
    {
        // Resetting VipStartDay to 0 makes GetVipDays report -1. The -1 in VipGetRewardDay matches
        // the field's initial value.
        VipStartDay = 0;
        DB.SetInt("VipStartDay", VipStartDay);
        VipRewardedDay = 0;
        DB.SetInt("VipRewardedDay", VipRewardedDay);
        VipGetRewardDay = -1;
        DB.SetInt("VipGetRewardDay", VipGetRewardDay);
    }

    
    public void StartVIP()
    {
        // Today's server date is stored in the two-digit-year form that RestartVIP and GetVipDays
        // decode.
        VipStartDay = GlobalVars.ServerTime.Year % 100 * 10000 + GlobalVars.ServerTime.Month * 100 + GlobalVars.ServerTime.Day;
        DB.SetInt("VipStartDay", VipStartDay);
        VipRewardedDay = 0;
        DB.SetInt("VipRewardedDay", VipRewardedDay);
        VipGetRewardDay = -1;
        DB.SetInt("VipGetRewardDay", VipGetRewardDay);
    }

    /// <summary>
    /// Make sure the VIP continuesly in current month
    /// </summary>
    public void RestartVIP()
    {
        // A VipStartDay of 0 decodes to month 0, which makes the DateTime constructor throw, so
        // call this only while a start day is set.
        int year = VipStartDay / 10000;
        int month = (VipStartDay % 10000) / 100;
        int day = VipStartDay % 100;

        DateTime startDay = new DateTime(2000 + year, month, day);

        // The loop steps one month at a time until the date is no longer before the server time;
        // stepping back once then gives the last monthly anniversary before now. Starting on day
        // 10 with the server at the 12th two months later, it goes month+1, month+2, month+3 and
        // then back to month+2, day 10. AddMonths clamps day 31 to the month's end, and later
        // steps keep that clamped day.
        while (startDay < GlobalVars.ServerTime)
        {
            startDay = startDay.AddMonths(1);
        }

        startDay = startDay.AddMonths(-1);

        VipStartDay = startDay.Year % 100 * 10000 + startDay.Month * 100 + startDay.Day;
        DB.SetInt("VipStartDay", VipStartDay);
    }

    public int GetVipDays()
    {
        // -1 means no VIP, -2 means more than 30 whole days have passed, and any other value is
        // the elapsed days from 0 to 30.
        if (VipStartDay == 0)
        {
            return -1;
        }

        int year = VipStartDay / 10000;
        int month = (VipStartDay % 10000) / 100;
        int day = VipStartDay % 100;

        DateTime startDay = new DateTime(2000 + year, month, day);

        // The server time carries a time of day, and TimeSpan.Days truncates. Starting at midnight
        // on day 1, noon on day 31 gives 30, while day 32 gives 31 and so returns -2.
        TimeSpan vipLastDays = (GlobalVars.ServerTime - startDay);

        if (vipLastDays.Days > 30)
        {
            return -2;
        }

        return vipLastDays.Days;
    }

    public bool IsDefaultName()
    {
        if (DisplayName == null)
        {
            return true;
        }
        // The match is case-sensitive and can occur anywhere, so the initial "Anonymous User"
        // counts as a default name.
        return DisplayName.Contains("User");
    }

    public bool NeedChangeName()
    {
        if (SocialLoginManager.Instance.CurrentLoginState == SocialLoginState.Success)
        {
            return false;
        }
        return IsDefaultName();
    }

    public string GetDisplayName()
    {
        // A null or empty name becomes "User0" only below this check, so the short-id substitution
        // happens on a later call.
        if (DisplayName == "User0" && DB.HasKey("UserShortId"))
        {
            DisplayName = "User" + DB.GetString("UserShortId");
        }

        if (string.IsNullOrEmpty(DisplayName))
        {
            DisplayName = "User0";
        }

        return DisplayName;
    }

    public int SentimentChance = 3; //好感度可修改的次数

    public bool CanSentiment(string otherUserAccount)
    {
        if (SentimentChance == 0)
        {
            return false;
        }

        // The stored value is a comma-separated list of accounts, and membership is an exact
        // string match.
        string data = DB.GetString("HasSetSentiment");

        string[] accounts = data.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

        if (accounts.Length < 1)
        {
            return true;
        }

        if (accounts.Contains(otherUserAccount))
        {
            return false;
        }

        return true;
    }

    public bool CheckEveryDayFlag(string flag)
    {
        // The list is only appended to here. A flag returns true once, and only when the last
        // login day equals today's day of year; otherwise nothing is recorded.
        List<string> list = DB.GetStringArray("EveryDayFlag").ToList<string>();

        if (LastLoginDay == GlobalVars.ServerTime.DayOfYear)
        {
            if (list.Contains(flag))
            {
                return false;
            }

            list.Add(flag);

            DB.SetStringArray("EveryDayFlag", list.ToArray());
            return true;

        }

        return false;
    }

    public bool CanGetDailyReward(out int rewardIndex)
    {
        bool canGet = false;
        rewardIndex = 1;

        try
        {
            DateTime yesterday;

            // Offline mode uses the local clock; otherwise the server clock is used.
            if (GameEnviroment.Instance.OffLineMode)
            {
                yesterday = GlobalVars.TimeNow.AddDays(-1);
            }
            else
            {
                yesterday = GlobalVars.ServerTime.AddDays(-1);
            }
            int day = yesterday.Year % 100 * 10000 + yesterday.Month * 100 + yesterday.Day;

            // A claim yesterday continues the streak with the next index.
            if (DailyGetRewardDay == day)
            {
                rewardIndex = DailyRewardedDay + 1;
                canGet = true;
            }
            else if (day > DailyGetRewardDay)
            {
                rewardIndex = (DailyRewardedDay) + (7 - DailyRewardedDay % 7);
                canGet = true;
            }
            else
            {
                rewardIndex = (DailyRewardedDay);
                canGet = false;
            }
        }
        catch (System.Exception)
        { }

        return canGet;//当天已领取不再加天数
    }

    //设置一次好感度后，只能与新朋友互相设置
    public bool SaveSentimentRecord(string otherUserAccount)
    {
        if (SentimentChance == 0)
        {
            return false;
        }
        // The chance is used and saved before the duplicate check, so a repeated account still
        // costs a chance and returns false.
        SentimentChance--;
        DB.SetInt("SentimentChance", SentimentChance);
        //存储帐号
        string data = DB.GetString("HasSetSentiment");

        string[] accounts = data.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

        if (accounts.Length < 1)
        {
            DB.SetString("HasSetSentiment", otherUserAccount);
            return true;
        }

        if (accounts.Contains(otherUserAccount))
        {
            return false;
        }
        else
        {
            // New accounts are appended with a comma, the format that CanSentiment splits on.
            data = data + ',' + otherUserAccount;
            DB.SetString("HasSetSentiment", data);
            return true;
        }
    }

    public void InitStatisticsData(string statistics)
    {
        // Timer slot 0 brackets the deserialization so its duration can be logged.
        Timer.StartTicker(0);
        if (!string.IsNullOrEmpty(statistics))
        {
            GameStatistics = JsonConvert.DeserializeObject<StatisticsData>(statistics);
            // A zero FinishedStage falls back to Current.FinishedStageCount, so that count should
            // be loaded before this call.
            if (GameStatistics.FinishedStage == 0)
            {
                GameStatistics.FinishedStage = Current.FinishedStageCount;
            }
        }
        else
        {
            GameStatistics = new StatisticsData();
            GameStatistics.FinishedStage = Current.FinishedStageCount;
        }
        Timer.LogTick(0, "DeserializeObject GameStatistics");
    }

    public void SumStars()
    {
    }

    /// <summary>
    /// A single shared instance created at type initialization; the level and gating methods read
    /// their inputs through it.
    /// </summary>
    public static LocalUser Current = new LocalUser();

    //主角名字，由用户输入或在Map上随机获取，与其他用户设置亲密度，上传下载
    [CloudSyncFlag(CloudKey = "displayName", UploadMode = CloudSyncMode.UseClient, DownloadMode = CloudSyncMode.UseServer)]
    public string DisplayName = "Anonymous User";

}
