/*
 * PlayMaker action that unlocks the chosen building group in one of three ways. A delayed unlock
 * plays a countdown animation and registers the group with the current mission's cooldown.
 * Fast-story mode switches straight to building index 0 and saves. Otherwise the player picks a
 * building when the group has several; with only one, it switches to index 0 directly.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.ScriptControl)]
    [Tooltip("切换建筑")]
    public class FsmUnlockBuilding : FsmStateAction
    {
        public EBuildingGroup buildingGroup;
        public FsmBool delayUnlock;
        public override void OnEnter()
        {
            base.OnEnter();

            BuildingManager.BuildingGroupData data = SingletonClass<BuildingManager>.Singleton.BuildingGroups[(int)buildingGroup];
            if (delayUnlock.Value)
            {
                int restTime = SingletonClass<CastleMissionManager>.Singleton.GetUnlockingMissionRestTime(SingletonClass<StoryManager>.Singleton.CurrentChapter, SingletonClass<StoryManager>.Singleton.CurrentId);
                data.buidingComponent.LoadUnlockAnim(restTime);
                CastleMissionManager.Mission mission = SingletonClass<CastleMissionManager>.Singleton.GetMission(SingletonClass<StoryManager>.Singleton.CurrentChapter, SingletonClass<StoryManager>.Singleton.CurrentId);
                // A missing mission, or a cooldown of zero or less, skips registration, so only
                // the unlock animation is loaded before finishing.
                if (mission != null && mission.cd > 0)
                {

                    SingletonClass<BuildingManager>.Singleton.AddUnlockingBuildingGroup(data.id, mission.chapter, mission.id, mission.cd);
                    SingletonClass<StoryManager>.Singleton.saveBuildingData = true;
                    UIBuildingUncount.ShowInStoryFinish(data.buidingComponent);
                }
                Finish();
                return;
            }

            if (SingletonClass<StoryManager>.Singleton.FastStory)
            {
                SingletonClass<BuildingManager>.Singleton.ChangeBuilding(buildingGroup, 0);
                data.buidingComponent.Unlock(Finish);
                SingletonClass<BuildingManager>.Singleton.SaveData();
                // In fast-story mode the action finishes at once rather than waiting for the
                // Unlock callback, unlike the single-building path below.
                Finish();
                return;
            }

            // With several buildings, the choice UI calls Finish later, and saveBuildingData is
            // set instead of calling SaveData here.
            if(data.buildingCount>1)
            {
                UIChangeBuilding.Show(data.buidingComponent, Finish);
                SingletonClass<StoryManager>.Singleton.saveBuildingData = true;
            } else
            {
                SingletonClass<BuildingManager>.Singleton.ChangeBuilding(buildingGroup, 0);
                data.buidingComponent.Unlock(Finish);
                SingletonClass<BuildingManager>.Singleton.SaveData();
            }
        }
    }
}
