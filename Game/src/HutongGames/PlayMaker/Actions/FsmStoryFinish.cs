/*
 * PlayMaker action that ends a story sequence. It re-enables the map and its HUD items, finishes
 * and destroys the FSM owner, and hands control back to the main role and the cat. It may then
 * open a chapter reward or the mission window, and finally notifies the story manager.
 */
using UnityEngine;
using HutongGames.PlayMaker;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.ScriptControl)]
	[Tooltip("剧情结束")]
	public class FsmStoryFinish : FsmStateAction
	{
		public override void OnEnter()
		{
			MapGlobal.MapEnable = true;
            HudManager.Instance.ShowMapItems();
            Finish();

            // Unity's Destroy takes effect at the end of the frame, so the rest of this method
            // still runs.
            Destroy(Owner);
            if(MapGlobal.MainRole!=null)
            {
                SingletonClass<RoleLog>.Singleton.AddLog("FsmStoryFinish IdleFsmEnable true");
                MapGlobal.MainRole.IdleFsmEnable = true;
                MapGlobal.MainRole.cameraFocus = false;
            }

            if (!UIBuildingUncount.IsPopStoryFinish())
            {
                CastleMissionManager cmm = SingletonClass<CastleMissionManager>.Singleton;
                StoryManager sm = SingletonClass<StoryManager>.Singleton;
                // The reward index is the chapter minus one and is bounds-checked. For example,
                // chapter 3 reads ChapterRewards[2], while chapter 0 fails the check and falls
                // through to the else branch.
                if (cmm.IsChapterLastMission(sm.CurrentChapter,sm.CurrentId)
                    && sm.CurrentChapter - 1 >= 0 && sm.CurrentChapter - 1 < CustomConfig.ChapterRewards.Length)
                {
                    UIGetReward.Show("TheEndOfToday-"+Localization.language, CustomConfig.ChapterRewards[sm.CurrentChapter - 1]);
                } else if (cmm.CurrentChapter == 1 || sm.FastStory)
                {
                    CastleApplication.Singleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIMission>());
                }
                
            }

            if (MapGlobal.Cat == null)
            {
                // With no cat yet, CheckCat is left to handle it; an existing cat is shown and its
                // idle FSM resumed.
                MapGlobal.CheckCat();
            }
            else
            {
                MapGlobal.Cat.SetActive(true);
                MapGlobal.Cat.IdleFsmEnable = true;
            }
           
			SingletonClass<StoryManager>.Singleton.NotifyStoryFinish();
		}
	}
}
