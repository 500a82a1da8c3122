/*
 * Keeps the most recently constructed instance in the static Instance. Every method does nothing
 * or returns a fixed value: IsMoving and IsHeadStopInBlocker return false, GetMapAreaIndex returns
 * 0, and RefreshRiddleStage returns null.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public class MapController {
    public static MapController Instance;


    /// <summary>
    /// Each construction overwrites Instance, so only the latest object is reachable through it.
    /// </summary>
    public MapController() {
        Instance = this;
    }
    public void ActiveMap() {
    }
    public void DeActiveMap() {
    }



    public void OpenFog(bool b, bool playAnim = true) {
    }

    public void HideMapObj() {
    }

    public bool IsMoving() {
        return false;
    }

    public int GetMapAreaIndex(int stage) {
        return 0;
    }

    public void RefreshMapStages() {
    }

    public void ChangeMapArea(int index, bool bforce = false) {
    }








    public enum MoveFlow {
        None,
        MoveToStage,
        MoveToBlocker,
        MoveToPortal,
        StartMapFtue,
        FlyBird
    }

    public bool IsHeadStopInBlocker() {
        return false;
    }

    public void RefreshMyHead() {
    }





    public void RefreshMySocialHead() {
    }




    public void RefreshRiddleFTUE(Transform riddle, int stage) {
    }


    public TimeNumber3D RefreshRiddleStage(Transform parent, int level) {
        return null;
    }

    public void StartMapFtue() {
    }
}
