/*
 * PlayMaker action that starts a story sequence. It hides HUD items, applies the story camera zoom
 * to the map's MapDrag, closes pop-ups and disables the map.
 */
using UnityEngine;
using HutongGames.PlayMaker;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.ScriptControl)]
    [Tooltip("剧情开始")]
    public class FsmStoryStart : FsmStateAction
    {
        public FsmFloat cameraZoom = CustomConfig.DefaultStoryCameraZoom;
       
        public override void OnEnter()
        {
            HudManager.Instance.HideAllItem();
            MapDrag mapDrag = MapGlobal.MapTerrain.GetComponent<MapDrag>();
            
            mapDrag.zoom = cameraZoom.Value;
            mapDrag.UpdateZoom();
            LoginState.Instance.CloseAllPopUpWindow();
            MapGlobal.MapEnable = false;

            SingletonClass<RoleLog>.Singleton.AddLog("FsmStoryStart");
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Finishing here rather than in OnEnter keeps the action running for one update.
            Finish();
        }
    }
}
