/*
 * Plays story cutscenes as PlayMaker FSM prefabs loaded from Resources under "Map/Story/". Names
 * are chapter-major-minor built from a mission id, with an "F" suffix for timed finishes and "A"
 * plus a 1-based answer for selection outcomes. StartStory freezes the map and idle behaviour,
 * instantiates the prefab, binds its MainRole and MapRoot variables and keeps the finish callback.
 * NotifyStoryFinish runs that callback and saves building, memory and castle mission data. The
 * class also keeps the cat's name in DB and LocalUser.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;

public class StoryManager : SingletonClass<StoryManager> {
    /// <summary>
    /// When set, the next NotifyStoryFinish saves building data and clears the flag.
    /// </summary>
    public bool saveBuildingData;
    public int CurrentChapter=-1;
    public int CurrentId=-1;

    public bool FastStory;
    public string CurrentStory;
    private Action m_curCallback;

    private string m_catName;

    private GameObject m_curFsm;

    public StoryManager() {
        m_catName=DB.GetString("CatName");
        LocalUser.Current.CatName=m_catName;
    }

    /// <summary>
    /// Setting the name persists it to DB and mirrors it into LocalUser.
    /// </summary>
    public string CatName {
        get { return m_catName; }
        set {
            m_catName=value;
            LocalUser.Current.CatName=m_catName;
            DB.SetString("CatName",m_catName);
        }
    }

    /// <summary>
    /// A local name wins; the server name is taken only when none is stored locally.
    /// </summary>
    public void SyncDataFromServer() {
        if(string.IsNullOrEmpty(CatName)) {
            CatName=LocalUser.Current.CatName;
        }
    }

    /// <summary>
    /// For example, chapter 1 with id 203 loads "1-2-3". CurrentChapter and CurrentId stay set even
    /// when the prefab is missing and false is returned.
    /// </summary>
    public bool StartStory(int chapter,int id,Action finishCallback) {
        CurrentChapter=chapter;
        CurrentId=id;
        string filename=string.Format("{0}-{1}-{2}",chapter,id/100,id%100);
        return StartStory(filename,finishCallback);
    }

    public bool TimedFinishStory(int chapter,int id,Action finishCallback) {
        CurrentChapter=chapter;
        CurrentId=id;
        string filename=string.Format("{0}-{1}-{2}F",chapter,id/100,id%100);
        return StartStory(filename,finishCallback);
    }

    /// <summary>
    /// selIndex is 0-based, so answer 0 loads the "A1" variant. A missing prefab is ignored.
    /// </summary>
    public void SelectionStory(int chapter,int id,int selIndex) {
        CurrentChapter=chapter;
        CurrentId=id;
        string filename=string.Format("{0}-{1}-{2}A{3}",chapter,id/100,id%100,selIndex+1);
        StartStory(filename);
    }

    /// <summary>
    /// A missing prefab returns false before any state changes. The FastStory flag is copied into
    /// the global PlayMaker variable on each start.
    /// </summary>
    public bool StartStory(string name,Action finishCallback=null) {
        GameObject go=Resources.Load<GameObject>("Map/Story/"+name);
        if(go==null) {
            return false;
        }

        MapGlobal.MapEnable=false;
        HudManager.Instance.HideAllItem();
        FeedbackManager.Singleton.DestroyCurrent();
        FeedbackManager.Singleton.FillEmpty();

        MapGlobal.DestroyIdleFsm();
        // 停止角色的idle动作
        if(MapGlobal.MainRole!=null) {
            MapGlobal.MainRole.IdleFsmEnable=false;
            MapGlobal.MainRole.SetIdleFast();
        }
        if(MapGlobal.Cat!=null) {
            MapGlobal.Cat.IdleFsmEnable=false;
            MapGlobal.Cat.SetActive(false);
            MapGlobal.Cat.SetIdleFast();
        }

        CurrentStory=name;
        m_curFsm=GameObject.Instantiate<GameObject>(go);
        PlayMakerFSM fsm=m_curFsm.GetComponent<PlayMakerFSM>();
        FsmGameObject mainrole=fsm.FsmVariables.FindFsmGameObject("MainRole");
        if(mainrole!=null&&MapGlobal.MainRole!=null) {
            mainrole.Value=MapGlobal.MainRole.gameObject;
        }
        FsmGameObject mapRoot=fsm.FsmVariables.FindFsmGameObject("MapRoot");
        if(mapRoot!=null) {
            mapRoot.Value=MapGlobal.MapTerrain.gameObject;
        }

        m_curCallback=finishCallback;
        FsmBool fastStory=PlayMakerGlobals.Instance.Variables.FindFsmBool("FastStory");
        fastStory.Value=FastStory;
        return true;
    }

    /// <summary>
    /// The callback is cleared before it runs, so it fires once. Any pending building data is saved
    /// before the mission save and upload.
    /// </summary>
    public void NotifyStoryFinish() {
        Action callback=m_curCallback;
        // The instance is captured before the callback runs so the check below can tell whether
        // the callback replaced it.
        GameObject fsm=m_curFsm;
        m_curCallback=null;
        if(callback!=null) {
            callback();
        }
        if(saveBuildingData) {
            BuildingManager.Singleton.SaveData();
            saveBuildingData=false;
        }
        MemoryMission.Singleton.SaveData();

        CastleMissionManager.Singleton.SaveAndUpload();

        // A callback that started the next story leaves that story its feedback slot, chapter, id
        // and name.
        if(m_curFsm!=fsm) {
            return;
        }
        FeedbackManager.Singleton.DestroyCurrent();

        CurrentChapter=-1;
        CurrentId=-1;
        CurrentStory=string.Empty;
    }

    /// <summary>
    /// Destroys the running story, drops its callback without calling it and cancels any pending
    /// building save.
    /// </summary>
    public void DestroyCurrent() {
        UnityEngine.Object.Destroy(m_curFsm);
        CurrentChapter=-1;
        CurrentId=-1;
        CurrentStory=string.Empty;
        m_curCallback=null;
        saveBuildingData=false;
    }

    /// <summary>
    /// Needs a running story; it disables the FSM component without destroying it.
    /// </summary>
    public void PauseStory() {
        PlayMakerFSM fsm=m_curFsm.GetComponent<PlayMakerFSM>();
        fsm.enabled=false;
    }
}
