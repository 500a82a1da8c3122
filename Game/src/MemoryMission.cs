/*
 * Loads memory puzzles from the "Memory" config, each tied to a castle mission chapter and id and
 * listing building groups with a correct choice, and tracks finished puzzles as a set of ints that
 * the migration and CheckFinish use as indices into Datas. The constructor parses the config, may
 * derive finished entries from castle progress and save them, applies the recorded first-puzzle
 * answers, then reloads the finished set from DB. CastleMissionManager progress decides which
 * entries are open or unlocked, and BuildingManager.GroupSelect decides correctness. SaveData
 * writes the set back to DB and mirrors it into LocalUser.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MemoryMission:SingletonClass<MemoryMission> {

    /// <summary>
    /// correctId is 1-based: it matches when GroupSelect for the group holds correctId-1.
    /// </summary>
    public class MemoryGroup {
        public EBuildingGroup group;
        public int correctId;
    }

    public class Data {
        public int id;

        public int missionChapter;
        public int missionId;
        public List<MemoryGroup> memoryGroup=new List<MemoryGroup>();
        public string image;
    }

    /// <summary>
    /// Read only in the constructor, so it has effect only when set before the singleton is first
    /// created; when true, finished entries are re-derived from progress even if a saved list
    /// exists.
    /// </summary>
    public static bool UpgradeFrom14=false;

    public List<Data> Datas=new List<Data>();
    HashSet<int> m_finished=new HashSet<int>();

    public MemoryMission() {
        // Each row holds id, chapter, mission key, image, then pairs split by '|' as
        // "group,correctId". A field that fails int.Parse, or a pair without a comma, throws. Rows
        // are appended in file order, so Datas[0] is the first row.
        CapsConfig.LoadConfigFile("Memory", delegate (string[] values) {
            Data data=new Data();
            data.id=int.Parse(values[0]);
            data.missionChapter=int.Parse(values[1]);
            data.missionId=CastleMissionManager.GetIdByData(values[2]);
            data.image=values[3];
            string[] pairs=values[4].Split('|');
            for(int i=0;i<pairs.Length;i++) {
                string[] pair=pairs[i].Split(',');
                MemoryGroup g=new MemoryGroup();
                g.group=(EBuildingGroup)int.Parse(pair[0]);
                g.correctId=int.Parse(pair[1]);
                data.memoryGroup.Add(g);
            }
            Datas.Add(data);
        }, null);
        // An entry counts as finished when its chapter is past, or when the chapter is current and
        // progress is past its major step (missionId/100). For example, take missionId 305 in
        // chapter 2, with current chapter 2 and MajorProgress 4: major 3 is below 4, so the entry
        // is finished.
        if(string.IsNullOrEmpty(DB.GetString("MemoryMissionFinished"))||UpgradeFrom14) {
            for(int i=0;i<Datas.Count;++i) {
                Data d=Datas[i];
                CastleMissionManager cm=CastleMissionManager.Singleton;
                int curChapter=cm.CurrentChapter;
                int curMajor=cm.MajorProgress;
                int chapter=d.missionChapter;
                int major=d.missionId/100;
                if(curChapter>chapter||(curChapter==chapter&&curMajor>major)) {
                    m_finished.Add(i);
                }
            }
            // Saving here matters because ReloadFinishedMission clears the set and reads DB, so
            // unsaved derived entries would be lost.
            if(m_finished.Count>0) {
                SaveData();
            }
        }
        LoadFirstMemoryMission();
        ReloadFinishedMission();
    }
    public void ReloadFinishedMission() {
        m_finished.Clear();
        string finished=DB.GetString("MemoryMissionFinished");
        if(!string.IsNullOrEmpty(finished)) {
            int[] ids=Util.ParseStringToIntArray(finished,new string[] { "|" });
            for(int i=0;i<ids.Length;i++) {
                m_finished.Add(ids[i]);
            }
        }
    }
    /// <summary>
    /// Returns the position within GetOpenMemories, not within Datas, or -1 when the entry is not
    /// open.
    /// </summary>
    public int GetPageId(int chapter,int id) {
        List<Data> list=GetOpenMemories();
        for(int i=0;i<list.Count;i++) {
            Data d=list[i];
            if(d.missionChapter==chapter&&d.missionId==id) {
                return i;
            }
        }
        return -1;
    }
    public bool IsFinished(int id) {
        return m_finished.Contains(id);
    }
    /// <summary>
    /// Returns true only when this call newly finishes the entry; an already finished id gives
    /// false. Entry 0 checks only its second group and finishes when the selection differs from
    /// correctId-1; other entries need every group to match.
    /// </summary>
    public bool CheckFinish(int id) {
        if(m_finished.Contains(id)) {
            return false;
        }
        if(id==0) {
            int selected=BuildingManager.Singleton.GroupSelect[(int)Datas[id].memoryGroup[1].group];
            if(selected!=Datas[id].memoryGroup[1].correctId-1) {
                m_finished.Add(id);
                return true;
            }
            return false;
        } else {
            bool allCorrect=true;
            for(int i=0;i<Datas[id].memoryGroup.Count;i++) {
                int selected=BuildingManager.Singleton.GroupSelect[(int)Datas[id].memoryGroup[i].group];
                if(selected!=Datas[id].memoryGroup[i].correctId-1) {
                    allCorrect=false;
                    break;
                }
            }
            if(allCorrect) {
                m_finished.Add(id);
            }
            return allCorrect;
        }
    }
    /// <summary>
    /// Entry 0 always counts as correct; other ids read their groups from Datas[id-1].
    /// </summary>
    public bool IsCorrect(int id,int index) {
        if(id==0) {
            return true;
        } else {
            MemoryGroup g=Datas[id-1].memoryGroup[index];
            int selected=BuildingManager.Singleton.GroupSelect[(int)g.group];
            if(selected==g.correctId-1) {
                return true;
            } else {
                return false;
            }
        }
    }
    public void SaveData() {
        if(m_finished.Count==0) {
            DB.DeleteKey("MemoryMissionFinished");
        } else {
            int[] ids=m_finished.ToArray();
            DB.SetIntArray("MemoryMissionFinished",ids);
            LocalUser.Current.MemoryMissionFinished=DB.GetString("MemoryMissionFinished");
        }
    }
    /// <summary>
    /// Unlocked once the first entry's chapter is past or, within that chapter, MajorProgress
    /// reaches its missionId/100. An empty Datas is never unlocked.
    /// </summary>
    public bool IsUnlocked() {
        CastleMissionManager cm=CastleMissionManager.Singleton;
        if(Datas.Count>0) {
            if(cm.CurrentChapter>Datas[0].missionChapter) {
                return true;
            } else if(cm.CurrentChapter>=Datas[0].missionChapter&&
                cm.MajorProgress>=Datas[0].missionId/100) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Opens an entry one major step earlier than IsUnlocked: missionId 305 opens at MajorProgress
    /// 2 in its chapter. Order follows Datas.
    /// </summary>
    public List<Data> GetOpenMemories() {
        CastleMissionManager cm=CastleMissionManager.Singleton;
        List<Data> newList=new List<Data>();
        for(int i=0;i<Datas.Count;i++) {
            if(cm.CurrentChapter>Datas[i].missionChapter) {
                newList.Add(Datas[i]);
            } else if(cm.CurrentChapter>=Datas[i].missionChapter&&
                cm.MajorProgress>=Datas[i].missionId/100-1) {
                newList.Add(Datas[i]);
            }
        }
        return newList;
    }

    /// <summary>
    /// Runs once per save. It stores the current selections of the first three groups of Datas[0]
    /// as 1-based values, so GroupSelect 2 is stored as 3, then makes them that entry's correct
    /// answers. Datas[0] needs at least three groups.
    /// </summary>
    public void CheckFirstMemoryMission() {
        if(!DB.HasKey("FirstMemoryMission")) {
            Data d=Datas[0];
            int[] choices=new int[3];
            for(int i=0;i<3;i++) {
                choices[i]=BuildingManager.Singleton.GroupSelect[(int)d.memoryGroup[i].group]+1;
            }
            DB.SetIntArray("FirstMemoryMission",choices);
            LoadFirstMemoryMission();
        }
    }
    /// <summary>
    /// Replaces the configured answers of Datas[0] with the recorded choices, so that entry accepts
    /// whatever was selected when they were recorded.
    /// </summary>
    private void LoadFirstMemoryMission() {
        if(DB.HasKey("FirstMemoryMission")) {
            int[] choices=DB.GetIntArray("FirstMemoryMission");
            Data d=Datas[0];
            d.memoryGroup[0].correctId=choices[0];
            d.memoryGroup[1].correctId=choices[1];
            d.memoryGroup[2].correctId=choices[2];
        }
    }
}
