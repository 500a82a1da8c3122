/*
 * Exposes mission hooks on a singleton, but none of them does any work. Every Invoke method
 * returns false without recording progress, ChangeMission does nothing, and ReadMissionData
 * ignores its input. The MissionCase values name the events that callers report, and MissionData
 * holds one mission's id, type, values and reward.
 */
using Newtonsoft.Json;
using System;

public class MissionManager : SingletonClass<MissionManager> {
    public MissionManager() {
    }

    public bool InvokeMissionCumulative(MissionCase invokeCase, int count = 1, int value1 = 0, int value2 = 0) {
        return false;
    }


    public bool InvokeMissionOnce(MissionCase invokeCase, int count = 1, int value1 = 0, int value2 = 0) {
        return false;
    }

    /// <summary>
    /// Ignores values and returns a new MissionData, whose ID and Type are 0 and whose Values is
    /// null.
    /// </summary>
    public static MissionData ReadMissionData(string[] values) {
        return new MissionData();
    }

    public void ChangeMission(int missionID) {
    }

    public bool InvokeMission(MissionCase invokeCase) {
        return false;
    }





    public enum MissionCase {
        CollectColorsInStage,  // 在一个关卡中 收集n个某颜色的方块，只统计现阶段的方块
        CollectColors,          // 收集n个某颜色的方块，永久累加
        FinishStageWithStar,    // 在关卡中通关到某个星级
        FinishStage,            // 在关卡中完成N次
        UseItem,                // 使用某个道具N次
        Challenge,              // 挑战好友N次
        FinishChallengeStage,   // 挑战模式下通过N次不同的关卡
        GetStars,               // N颗星星
        UpgragePet,             // 升级宠物N次
        UnlockPet,              // 孵化宠物N次
        UsePetSkill,            // 使用宠物技能N次
        FriendsCount,           // 好友数量
        RiddleStageClear,       // 谜题关卡通关
        RiddleBoxOpen,          // 谜题奖励箱打开
        RiddleSubLevelPass,     // 谜题子关卡通关
        ChallengeRankByDay,          // 挑战通关名次
    }



    public class MissionData : object {
        public int ID;
        public int Type;
        public int[] Values;
        public GameRewards Rewards;
    }


}
