/*
 * Tracks the player's progress through chapters of castle missions and what is shown as current. A
 * mission id is its step times 100 plus its index, and progress is stored as chapter times 1000
 * plus step. The constructor loads the mission table, then reads saved chapter, step, timed
 * missions and finished ids, in that order, before computing the current missions. Finishing a
 * mission or completing a timer updates the finished set. RefreshCurrentMissions then advances the
 * step or chapter as needed. SaveData and the SyncDataFromServer merge keep local storage and the
 * server-side user fields in step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public class CastleMissionManager : SingletonClass<CastleMissionManager>
{
    #region ClassDefine
    public enum MissionType
    {
        Common = 0,
        Selection = 1,
        Memory = 2,
    }

    /// <summary>
    /// One row of the mission table. prevMissions holds prerequisite ids, where 0 means none.
    /// nextMissions is filled after loading with the ids that list this one as a prerequisite.
    /// </summary>
    public class Mission
    {
        public int chapter;
        public string icon;
        public int id;
        public int[] prevMissions;
        public MissionType type;
        public int star;
        public int cd;
        public int clearCDGold;
        public List<int> nextMissions = new List<int>();
    }

    /// <summary>
    /// A mission whose cooldown has been started, kept with the chapter it belongs to, since ids
    /// repeat across chapters.
    /// </summary>
    public class UnlockingMission
    {
        public int chapter;
        public int id;
        public DateTime startTime;
        public int startTick;
        public UnlockingMission(DateTime startTime)
        {
            this.startTime = startTime;
            // startTick moves the start onto the Environment.TickCount scale so countdowns can be
            // measured without reading the clock again. For example, a start 30 seconds ago gives
            // startTick = TickCount − 30000.
            TimeSpan diff = Util.Now() - startTime;
            this.startTick = Environment.TickCount - (int)diff.TotalMilliseconds;
        }
    }

    /// <summary>
    /// missionTree groups mission ids by step (id / 100), and max is the highest step number seen
    /// in the table.
    /// </summary>
    public class Chapter
    {
        public int id;
        public Dictionary<int, Mission> missions = new Dictionary<int, Mission>();
        public Dictionary<int, List<int>> missionTree = new Dictionary<int, List<int>>();
        public int max;
    }
    #endregion
    #region MemberVariables

    /// <summary>
    /// Current step within the chapter, starting at 1.
    /// </summary>
    private int m_majorProgress;
    private List<Chapter> m_chapters = new List<Chapter>();
    /// <summary>
    /// Ids finished within the current step or later steps; missions of earlier steps count as
    /// finished without being listed here.
    /// </summary>
    private HashSet<int> m_finishedMissions = new HashSet<int>();

    /// <summary>
    /// Timed missions still counting down; m_unlockedMissions holds those whose cooldown has run
    /// out but which have not been finished yet.
    /// </summary>
    private List<UnlockingMission> m_unlockingMissions = new List<UnlockingMission>();
    private List<UnlockingMission> m_unlockedMissions = new List<UnlockingMission>();

    private int m_currentChapter = 1;
    #endregion
    #region Props
    /// <summary>
    /// Open, unfinished missions of the current step, or null past the last chapter or when the
    /// step has no missions.
    /// </summary>
    public Mission[] CurrentMissions
    {
        get;
        private set;
    }

    /// <summary>
    /// Fraction of the current chapter's missions that are done, from 0 to 1; set to 1 once every
    /// chapter is past.
    /// </summary>
    public float ChapterProgress
    {
        get;
        private set;
    }

    public int MajorProgress
    {
        get
        {
            return m_majorProgress;
        }
        private set { }
    }

    public int CurrentChapter
    {
        get
        {
            return m_currentChapter;
        }
        private set { }
    }
    #endregion

    public CastleMissionManager()
    {
        // The table must be loaded first, because reading saved timed missions looks up each
        // mission's cooldown.
        LoadMission();
        
        LocalUser.Current.CastleMissionProgress = DB.GetInt("ServerMissionProgress");
        LocalUser.Current.MemoryMissionFinished = DB.GetString("MemoryMissionFinished");
        
        m_currentChapter = DB.GetInt("CastleMissionChapter");
        // A stored 0 means nothing was saved, so progress starts at chapter 1, step 1.
        if (m_currentChapter == 0)
            m_currentChapter = 1;
        m_majorProgress = DB.GetInt("CastleMissionMajorProgress");
        if (m_majorProgress == 0)
            m_majorProgress = 1;

        // Needs chapter and step already set, since it drops entries of any other chapter or step.
        _ReadLoacalUnlockingMissionData();

        int[] finisheds = DB.GetIntArray("CastleMissionFinished");
        for (int i = 0; i < finisheds.Length; ++i)
        {
            m_finishedMissions.Add(finisheds[i]);
        }
        RefreshCurrentMissions();
    }

    // while user import ranking, the newest data would be saved in remote cloud, use this function to sync with local data
    public void ClearData()
    {
        // Chapter 0 is written out, and the constructor reads that back as chapter 1.
        m_currentChapter = 0;
        SingletonClass<MapMaskManager>.Singleton.Update();
        DB.SetInt("CastleMissionChapter", m_currentChapter);
        DB.SetInt("CastleMissionMajorProgress", m_majorProgress);
        DB.DeleteKey("MemoryMissionFinished");
        LocalUser.Current.MemoryMissionFinished = string.Empty;
        SingletonClass<MemoryMission>.Singleton.ReloadFinishedMission();
        m_finishedMissions.Clear();
        DB.SetIntArray("CastleMissionFinished", m_finishedMissions.ToArray());
    }

    public void SyncDataFromServer(ref bool isChanged)
    {
        // Splits the chapter*1000+step encoding, so 2005 gives chapter 2, step 5.
        int chapter = LocalUser.Current.CastleMissionProgress / 1000;
        int majorProgress = LocalUser.Current.CastleMissionProgress % 1000;
        // No progress on the server yet stands for the first step of the first chapter, as a stored
        // 0 does locally.
        if (chapter == 0)
        {
            chapter = 1;
            majorProgress = 1;
        }

        // A particular stored progress with at most 80 finished stages resets the step to 1 and
        // leaves a marker key. While that key exists, progress is forced to chapter 3, step 1,
        // both locally and in the cloud store.
        if (LocalUser.Current.CastleMissionProgress == 3020 && LocalUser.Current.FinishedStageCount <= 80)
        {
            majorProgress = 1;
            DB.SetInt("CastleMissionMajorProgress", 1);
            DB.SetInt("CastleMission_DataErrorBefore1.8", 1);
        }
        if (DB.HasKey("CastleMission_DataErrorBefore1.8"))
        {
            majorProgress = 1;
            LocalUser.Current.CastleMissionProgress = 3001;
            CloudStore.Instance.CurrentUser["CastleMissionProgress"] = 3001;
        }
        // Local state is replaced only when the server is further ahead, comparing chapter first
        // and then step. Otherwise the local memory-mission record wins and is copied back into
        // the user.
        if (m_currentChapter < chapter || (m_currentChapter == chapter && m_majorProgress < majorProgress))
        {
            isChanged = true;
            // Finished ids of another chapter are not this chapter's missions.
            if (m_currentChapter != chapter)
            {
                m_finishedMissions.Clear();
                DB.SetIntArray("CastleMissionFinished", m_finishedMissions.ToArray());
            }
            m_currentChapter = chapter;
            SingletonClass<MapMaskManager>.Singleton.Update();
            m_majorProgress = majorProgress;
            // Timed missions of another chapter or step are stale, as on loading.
            m_unlockingMissions.RemoveAll(m => m.chapter != m_currentChapter || m.id / 100 != m_majorProgress);
            m_unlockedMissions.RemoveAll(m => m.chapter != m_currentChapter || m.id / 100 != m_majorProgress);
            DB.SetInt("CastleMissionChapter", m_currentChapter);
            DB.SetInt("CastleMissionMajorProgress", m_majorProgress);
            DB.SetString("MemoryMissionFinished", LocalUser.Current.MemoryMissionFinished);
            SingletonClass<MemoryMission>.Singleton.ReloadFinishedMission();
        }
        else
        {
            LocalUser.Current.MemoryMissionFinished = DB.GetString("MemoryMissionFinished");
        }
        // Both merges run whether or not progress changed, and each keeps only entries of the
        // now-current chapter and step.
        if (!string.IsNullOrEmpty(LocalUser.Current.CastleMissionUnlockingData))
        {
            _CombineServerLocalUnlockingMissionData(ref isChanged);
        }
        if (!string.IsNullOrEmpty(LocalUser.Current.CastleMissionFinished_Server))
        {
            _CombineServerMissionFinishedData(ref isChanged);
        }

        // Recomputed last, so that the merged finished ids and step are reflected in
        // CurrentMissions and ChapterProgress.
        RefreshCurrentMissions();
    }

    #region LoadMission
    private void LoadMission()
    {
        // Each config row is chapter, icon, id, '|'-separated prerequisites, type, star cost,
        // cooldown in seconds, and an optional eighth column for clearCDGold.
        CapsConfig.LoadConfigFile("Mission", (values) =>
        {
            Mission mission = new Mission();
            mission.chapter = int.Parse(values[0]);
            mission.icon = values[1];
            mission.id = GetIdByData(values[2]);
            string[] prevDataArray = values[3].Split('|');
            mission.prevMissions = new int[prevDataArray.Length];
            for (int i = 0; i < prevDataArray.Length; ++i)
            {
                mission.prevMissions[i] = GetIdByData(prevDataArray[i]);
            }
            mission.type = (MissionType)int.Parse(values[4]);
            mission.star = int.Parse(values[5]);
            mission.cd = int.Parse(values[6]);
            if (values.Length > 7)
            {
                mission.clearCDGold = int.Parse(values[7]);
            }

            // Chapters are 1-based and the list grows to fit. A row for chapter 3 arriving first
            // also creates empty chapters 1 and 2.
            while (m_chapters.Count < mission.chapter)
            {
                m_chapters.Add(new Chapter());
            }
            m_chapters[mission.chapter - 1].missions.Add(mission.id, mission);
            if (m_chapters[mission.chapter - 1].max < mission.id / 100)
                m_chapters[mission.chapter - 1].max = mission.id / 100;
        });

        // Second pass, run once all rows exist: groups ids by step and adds the reverse links from
        // prerequisites. A prerequisite must be in the same chapter, or the dictionary lookup
        // throws.
        for (int i = 0; i < m_chapters.Count; ++i)
        {
            Chapter chapter = m_chapters[i];
            foreach (Mission m in chapter.missions.Values)
            {
                int key = m.id / 100;
                if (!chapter.missionTree.ContainsKey(key))
                {
                    chapter.missionTree.Add(key, new List<int>());
                }
                chapter.missionTree[key].Add(m.id);

                for (int j = 0; j < m.prevMissions.Length; ++j)
                {
                    int id = m.prevMissions[j];
                    if (id == 0)
                        continue;
                    m_chapters[i].missions[id].nextMissions.Add(m.id);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Reads the saved "chapter,id,time|..." list and sorts current-step entries into counting down
    /// or ready, by comparing start time plus cooldown against now.
    /// </summary>
    private void _ReadLoacalUnlockingMissionData()
    {
        string missionData = DB.GetString("CastleMissionUnlockingData");
        List<UnlockingMission> unlockingMissions = _AnalyseUnlockingMissionData(missionData);
        DateTime now = Util.Now();
        for (int i = 0; i < unlockingMissions.Count; ++i)
        {
            UnlockingMission m = unlockingMissions[i];
            DateTime unlockTime = m.startTime.AddSeconds(m_chapters[m.chapter - 1].missions[m.id].cd);
            if (m.chapter != m_currentChapter || m.id / 100 != m_majorProgress)
                continue;
            if ((unlockTime - now).TotalSeconds > 0)
            {
                m_unlockingMissions.Add(m);
            }
            else
            {
                m_unlockedMissions.Add(m);
            }
        }
    }
    /// <summary>
    /// Adds server timed missions of the current chapter and step that are not known locally by id.
    /// Entries already present locally keep their local start time. The merged lists are then
    /// written back to the user's server field.
    /// </summary>
    private void _CombineServerLocalUnlockingMissionData(ref bool isChanged)
    {
        HashSet<int> idSet = new HashSet<int>();
        for (int i = 0; i < m_unlockingMissions.Count; ++i)
            idSet.Add(m_unlockingMissions[i].id);
        for (int i = 0; i < m_unlockedMissions.Count; ++i)
            idSet.Add(m_unlockedMissions[i].id);
        List<UnlockingMission> unlockingMissions = _AnalyseUnlockingMissionData(LocalUser.Current.CastleMissionUnlockingData);
        DateTime now = Util.Now();
        for (int i = 0; i < unlockingMissions.Count; ++i)
        {
            UnlockingMission mission = unlockingMissions[i];
            if (mission.chapter != m_currentChapter || mission.id / 100 != m_majorProgress)
            {
                continue;
            }
            if (idSet.Contains(mission.id))
                continue;
            DateTime unlockTime = mission.startTime.AddSeconds(m_chapters[mission.chapter - 1].missions[mission.id].cd);
            if ((unlockTime - now).TotalSeconds > 0)
            {
                isChanged = true;
                m_unlockingMissions.Add(mission);
            }
            else
            {
                isChanged = true;
                m_unlockedMissions.Add(mission);
            }
        }
        // Rewritten even when nothing was added, so the server field ends up matching the local
        // lists.
        if (unlockingMissions.Count > 0 || m_unlockingMissions.Count > 0 || m_unlockedMissions.Count > 0)
        {
            LocalUser.Current.CastleMissionUnlockingData = _GetUnlockingMissionDataString();
        }
    }
    /// <summary>
    /// Unions the server's finished ids of the current step into the local set, saves locally if
    /// any were new, and then mirrors the merged set into the server field.
    /// </summary>
    private void _CombineServerMissionFinishedData(ref bool isChanged)
    {
        int[] finisheds = LocalUser.Current.CastleMissionFinished_Server.StringToIntArray();
        bool finishNeedChange = false;
        // The server's list is of the server's chapter; ids are only unique within a chapter.
        bool sameChapter = LocalUser.Current.CastleMissionProgress / 1000 == m_currentChapter;
        for (int i = 0; sameChapter && finisheds != null && i < finisheds.Length; ++i)
        {
            int id = finisheds[i];
            int majorStep = id / 100;
            if (majorStep != m_majorProgress)
            {
                continue;
            }
            if (m_finishedMissions.Contains(id))
            {
                continue;
            }
            else
            {
                m_finishedMissions.Add(id);
                isChanged = true;
                finishNeedChange = true;
            }
        }
        if (finishNeedChange)
        {
            DB.SetIntArray("CastleMissionFinished", m_finishedMissions.ToArray());
        }
        if (finisheds.Length > 0 || m_finishedMissions.Count > 0)
        {
            LocalUser.Current.CastleMissionFinished_Server = m_finishedMissions.ToArray().IntArrayToString();
        }
    }
    #region Unlocking Missions
    /// <summary>
    /// Parses "chapter,id,time" entries separated by '|'. Null or empty input yields an empty list.
    /// </summary>
    private List<UnlockingMission> _AnalyseUnlockingMissionData(string dataStr)
    {
        List<UnlockingMission> result = new List<UnlockingMission>();
        if (!string.IsNullOrEmpty(dataStr))
        {
            string[] entries = dataStr.Split('|');
            for (int i = 0; i < entries.Length; ++i)
            {
                string[] segments = entries[i].Split(',');
                // Entries are saved in the round-trip format; earlier saves used the device's own
                // format, which the current culture reads.
                DateTime time;
                if (!DateTime.TryParseExact(segments[2], "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time))
                {
                    time = DateTime.Parse(segments[2]);
                }
                UnlockingMission mission = new UnlockingMission(time);
                mission.chapter = int.Parse(segments[0]);
                mission.id = int.Parse(segments[1]);
                result.Add(mission);
            }
        }
        return result;
    }
    #endregion

    /// <summary>
    /// Two numbers a and b become a*100+b, so [4,2] gives 402, a mission of step 4. Any other count
    /// gives 0, the value used for "no prerequisite".
    /// </summary>
    public static int GetIdByData(string value)
    {
        int[] data = CapsConfig.ParseStringToIntArray(value);
        if (data.Length != 2)
        {
            return 0;
        }
        return data[0] * 100 + data[1];
    }

    /// <summary>
    /// Returns true when the id is current and the star cost can be paid, whether or not a story
    /// starts; false otherwise, with nothing spent. Missions with a cooldown only start their timer
    /// here and are finished later by FinishTimedMission. Missions without one are finished at
    /// once.
    /// </summary>
    public bool FinishMission(int id, Action finishCallback = null)
    {
        if (CurrentMissions == null)
        {
            return false;
        }
        for (int i = 0; i < CurrentMissions.Length; ++i)
        {
            if (CurrentMissions[i].id == id)
            {
                Mission m = CurrentMissions[i];
                if (SingletonClass<UserData>.Singleton.Star < m.star)
                {
                    // no enough star to finish
                    return false;
                }
                bool result = false;
                SingletonClass<UserData>.Singleton.Star -= m.star;
                SingletonClass<HudManager>.Instance.RefreshMenu();
                if (m.cd > 0)
                {
                    UnlockingMission mission = new UnlockingMission(Util.Now());
                    mission.chapter = m_currentChapter;
                    mission.id = id;
                    m_unlockingMissions.Add(mission);
                }

                // finishCallback runs only through the story; if no story starts, it is not called
                // here.
                if (SingletonClass<StoryManager>.Singleton.StartStory(m.chapter, m.id, () =>
                        {
                            if (finishCallback != null)
                            {
                                finishCallback();
                            }
                        }))
                {
                    result = true;
                }

                if (m.cd <= 0)
                {
                    _FinishMission(id);
                }

                // Uploads right away only when no story was started; when one starts, no upload is
                // made here.
                if (!result)
                {
                    SaveAndUpload();
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Marks a mission finished, then refreshes, which may advance the step or the chapter. Patrol
    /// settings of the map characters are then updated.
    /// </summary>
    public void _FinishMission(int id)
    {
        if (GameEnviroment.Instance.EnableGA)
        {
            GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent(string.Format("Mission:Finish{0}-{1}", m_currentChapter, id));
            // This analytics pass runs before the refresh, while the finished mission is still
            // among CurrentMissions.
            for (int i = 0; CurrentMissions != null && i < CurrentMissions.Length; ++i)
            {
                Mission m = CurrentMissions[i];
                if (m.id == id && m.type == MissionType.Memory)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent(string.Format("Mission:MemoryFinish{0}-{1}", m.chapter, m.id));
                }
            }
        }

        m_finishedMissions.Add(id);

        RefreshCurrentMissions();

        MapGlobal.MainRole.RefreshPatrolParam();
        if (MapGlobal.Cat != null)
        {
            MapGlobal.Cat.RefreshPatrolParam();
        }
        // After the refresh, every Memory mission now current is reported as invoked.
        if (GameEnviroment.Instance.EnableGA)
        {
            for (int i = 0; CurrentMissions != null && i < CurrentMissions.Length; ++i)
            {
                Mission m = CurrentMissions[i];
                if (m.type == MissionType.Memory)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent(string.Format("Mission:MemoryInvoke{0}-{1}", m.chapter, m.id));
                }
            }
        }
    }

    /// <summary>
    /// Recomputes step, chapter progress and CurrentMissions from m_finishedMissions. A fully
    /// finished step moves on to the next step present in the tree, and passing max moves to the
    /// next chapter and saves.
    /// </summary>
    public void RefreshCurrentMissions()
    {
        if (m_currentChapter > m_chapters.Count)
        {
            CurrentMissions = null;
            m_finishedMissions.Clear();
            ChapterProgress = 1;
            return;
        }
        Chapter currentChapter = m_chapters[m_currentChapter - 1];
        Dictionary<int, List<int>> missionTree = currentChapter.missionTree;

        if (!missionTree.ContainsKey(m_majorProgress))
        {
            CurrentMissions = null;
            m_finishedMissions.Clear();
            return;
        }
        List<int> mids = missionTree[m_majorProgress];
        bool majorFinished = true;
        for (int j = 0; j < mids.Count; j++)
        {
            if (!m_finishedMissions.Contains(mids[j]))
            {
                majorFinished = false;
                break;
            }
        }
        // On advancing, finished ids of the old step are dropped, since IsMissionFinished already
        // treats lower steps as done. Finished ids of later steps are kept.
        if (majorFinished)
        {
            HashSet<int> newFinishedMissions = new HashSet<int>();
            foreach (var id in m_finishedMissions)
            {
                if (id / 100 > m_majorProgress)
                {
                    newFinishedMissions.Add(id);
                }
            }

            m_majorProgress++;
            // Skips step numbers that have no missions, stopping once past max.
            while (m_majorProgress <= currentChapter.max)
            {
                if (!missionTree.ContainsKey(m_majorProgress))
                {
                    m_majorProgress++;
                    continue;
                }
                break;
            }
            m_finishedMissions = newFinishedMissions;
        }

        if (m_majorProgress > currentChapter.max)
        {
            // NextChapter refreshes again for the new chapter, so this call's remaining work is
            // skipped.
            NextChapter();
            SaveData();
            return;
        }
        // Counts every mission of lower steps plus finished ones in the current step. With steps
        // of 3, 4 and 3 missions, being at step 2 with one finished gives (3+1)/10 = 0.4.
        float total = currentChapter.missions.Count;
        float current = 0;
        for (int i = 0; i < m_majorProgress; ++i)
        {
            if (currentChapter.missionTree.ContainsKey(i))
            {
                current += currentChapter.missionTree[i].Count;
            }
        }
        foreach (int finishedId in m_finishedMissions)
        {
            int majorStep = finishedId / 100;
            if (majorStep == m_majorProgress)
            {
                current++;
            }
        }
        ChapterProgress = current / total;
        if (!missionTree.ContainsKey(m_majorProgress))
        {
            CurrentMissions = null;
            return;
        }
        mids = missionTree[m_majorProgress];

        // Of the step's missions, only those whose prerequisites are all finished and that are not
        // finished themselves become current.
        HashSet<int> missionSet = new HashSet<int>();
        for (int i = 0; i < mids.Count; ++i)
        {
            int id = mids[i];
            if (IsMissionOpen(id) && !IsMissionFinished(id))
            {
                missionSet.Add(id);
            }
        }

        CurrentMissions = new Mission[missionSet.Count];
        int index = 0;
        foreach (int m in missionSet)
        {
            CurrentMissions[index] = m_chapters[m_currentChapter - 1].missions[m];
            index++;
        }
    }

    /// <summary>
    /// Walks forward links from m. It recurses through finished missions and collects open,
    /// unfinished ones into missionSet.
    /// </summary>
    private void FindNextOpenedMission(Mission m, HashSet<int> missionSet)
    {
        for (int i = 0; i < m.nextMissions.Count; ++i)
        {
            int nid = m.nextMissions[i];
            if (IsMissionFinished(nid))
            {
                FindNextOpenedMission(m_chapters[m_currentChapter - 1].missions[nid], missionSet);
            }
            else
            {
                if (IsMissionOpen(nid) && !missionSet.Contains(nid))
                {
                    missionSet.Add(nid);
                }
            }
        }
    }
    /// <summary>
    /// True when every nonzero prerequisite is finished. Ids are looked up in the current chapter,
    /// so an id missing there throws.
    /// </summary>
    public bool IsMissionOpen(int id)
    {
        Mission m = m_chapters[m_currentChapter - 1].missions[id];
        bool can = true;
        for (int i = 0; i < m.prevMissions.Length; ++i)
        {
            if (m.prevMissions[i] != 0 && !IsMissionFinished(m.prevMissions[i]))
            {
                can = false;
                break;
            }
        }
        return can;
    }
    public bool IsMissionFinished(int id)
    {
        return IsMissionFinished(m_chapters[m_currentChapter - 1].missions[id]);
    }
    /// <summary>
    /// Missions of steps below the current one count as finished even though their ids were removed
    /// from the set.
    /// </summary>
    public bool IsMissionFinished(Mission m)
    {
        if (m.id / 100 < m_majorProgress)
        {
            return true;
        }
        if (m_finishedMissions.Contains(m.id))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Linear search over the countdowns; matches by id only, within the current chapter's lists.
    /// </summary>
    public bool IsMissionUnlocking(int id)
    {
        for (int i = 0; i < m_unlockingMissions.Count; ++i)
        {
            if (m_unlockingMissions[i].id == id)
            {
                return true;
            }
        }
        return false;
    }
    public bool IsMissionUnlocked(int id)
    {
        for (int i = 0; i < m_unlockedMissions.Count; ++i)
        {
            if (m_unlockedMissions[i].id == id)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Finishes a timed mission, removes its first entry from both timer lists, and plays the
    /// timed-finish story. Returns whether the story started; in that case the upload is handed to
    /// the story as its callback, otherwise it runs at once.
    /// </summary>
    public bool FinishTimedMission(int id)
    {
        // Looked up first: finishing the chapter's last mission moves to the next chapter.
        Mission m = m_chapters[m_currentChapter - 1].missions[id];
        _FinishMission(id);
        for (int i = 0; i < m_unlockingMissions.Count; ++i)
        {
            if (m_unlockingMissions[i].id == id)
            {
                m_unlockingMissions.RemoveAt(i);
                break;
            }
        }
        for (int i = 0; i < m_unlockedMissions.Count; ++i)
        {
            if (m_unlockedMissions[i].id == id)
            {
                m_unlockedMissions.RemoveAt(i);
                break;
            }
        }

        bool result = false;

        if (SingletonClass<StoryManager>.Singleton.TimedFinishStory(m.chapter, m.id, 
            SaveAndUpload))
        {
            result = true;
        }
        else
        {
            SaveAndUpload();
        }

        return result;
    }
    /// <summary>
    /// Server progress is only ever raised, never lowered, while the local chapter and step are
    /// always written. Timed missions and finished ids are stored both locally and in the server
    /// fields.
    /// </summary>
    public void SaveData()
    {
        int newProgress = m_currentChapter * 1000 + m_majorProgress;
        if (newProgress > LocalUser.Current.CastleMissionProgress)
        {
            LocalUser.Current.CastleMissionProgress = newProgress;
            DB.SetInt("ServerMissionProgress", newProgress);
        }
        SingletonClass<UserData>.Singleton.SaveData();
        DB.SetInt("CastleMissionMajorProgress", m_majorProgress);
        DB.SetInt("CastleMissionChapter", m_currentChapter);
        LocalUser.Current.CastleMissionUnlockingData = _GetUnlockingMissionDataString();
        DB.SetString("CastleMissionUnlockingData", LocalUser.Current.CastleMissionUnlockingData);
        int[] finishedIds = m_finishedMissions.ToArray();
        LocalUser.Current.CastleMissionFinished_Server = finishedIds.IntArrayToString();
        DB.SetIntArray("CastleMissionFinished", finishedIds);
        SingletonClass<JungleManager>.Singleton.SaveData();
    }

    public void SaveAndUpload()
    {
        SingletonClass<UserData>.Singleton.UploadUserData();
    }
    #region Unlocking Mission
    /// <summary>
    /// Builds the string that _AnalyseUnlockingMissionData reads: counting-down entries first, then
    /// ready ones, with times in invariant round-trip format. Empty when both lists are empty.
    /// </summary>
    private string _GetUnlockingMissionDataString()
    {
        if (m_unlockingMissions.Count == 0 && m_unlockedMissions.Count == 0)
        {
            return string.Empty;
        }
        StringBuilder s = new StringBuilder();
        bool first = true;
        for (int i = 0; i < m_unlockingMissions.Count; ++i)
        {
            if (!first)
                s.Append('|');
            else
                first = false;
            s.Append(m_unlockingMissions[i].chapter);
            s.Append(',');
            s.Append(m_unlockingMissions[i].id);
            s.Append(',');
            s.Append(m_unlockingMissions[i].startTime.ToString("o", CultureInfo.InvariantCulture));
        }
        for (int i = 0; i < m_unlockedMissions.Count; ++i)
        {
            if (!first)
                s.Append('|');
            else
                first = false;
            s.Append(m_unlockedMissions[i].chapter);
            s.Append(',');
            s.Append(m_unlockedMissions[i].id);
            s.Append(',');
            s.Append(m_unlockedMissions[i].startTime.ToString("o", CultureInfo.InvariantCulture));
        }
        return s.ToString();
    }
    /// <summary>
    /// Uses the last matching countdown. For a 600-second cooldown started 100 seconds ago, 500
    /// seconds remain; without a countdown for the id, the result is an empty string.
    /// </summary>
    public string GetUnlokingTimeStr(int id)
    {
        UnlockingMission u = null;
        for (int i = 0; i < m_unlockingMissions.Count; ++i)
        {
            if (m_unlockingMissions[i].id == id)
            {
                u = m_unlockingMissions[i];
            }
        }
        if (u == null)
        {
            return string.Empty;
        }
        int endTick = u.startTick + m_chapters[m_currentChapter - 1].missions[id].cd * 1000;
        return Util.GetTimeStrHMS((endTick - Environment.TickCount) / 1000);
    }
    /// <summary>
    /// Moves countdowns whose end tick has passed into the ready list. The loop runs backwards so
    /// RemoveAt does not skip the next entry, and an open mission window is refreshed for each
    /// move.
    /// </summary>
    public void Update()
    {
        for (int i = m_unlockingMissions.Count - 1; i >= 0; --i)
        {
            UnlockingMission u = m_unlockingMissions[i];
            int endTick = u.startTick + m_chapters[m_currentChapter - 1].missions[u.id].cd * 1000;
            if (Environment.TickCount - endTick > 0)
            {
                m_unlockedMissions.Add(u);
                m_unlockingMissions.RemoveAt(i);
                if (UIWindowManager.Singleton.IsVisible<UIMission>())
                {
                    UIWindowManager.Singleton.GetUIWindow<UIMission>().RefreshMissionItems();
                }
            }
        }
    }
    #endregion  
    /// <summary>
    /// Does nothing once already past the last chapter. Otherwise it advances the chapter, restarts
    /// at step 1 with an empty finished set, and refreshes. Moving past the last chapter leaves
    /// CurrentMissions null and progress at 1.
    /// </summary>
    public void NextChapter()
    {
        if (m_currentChapter > m_chapters.Count)
        {
            return;
        }
        if (GameEnviroment.Instance.EnableGA)
        {
            GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent(string.Format("Mission:ChapterFinish{0}", m_currentChapter));
        }
        m_currentChapter++;
        SingletonClass<MapMaskManager>.Singleton.Update();
        m_finishedMissions.Clear();
        m_majorProgress = 1;
        RefreshCurrentMissions();

        if (MapGlobal.MainRole != null)
        {
            MapGlobal.MainRole.RefreshPatrolParam();
        }
    }
    /// <summary>
    /// Returns null for a chapter outside the table or an id unknown in that chapter.
    /// </summary>
    public Mission GetMission(int chapter, int id)
    {
        if (chapter - 1 < 0 || chapter - 1 >= m_chapters.Count)
        {
            return null;
        }
        Chapter c = m_chapters[chapter - 1];
        if (!c.missions.ContainsKey(id))
        {
            return null;
        }
        return c.missions[id];
    }
    /// <summary>
    /// Remaining seconds of the matching countdown, or 0 when the mission is not counting down.
    /// </summary>
    public int GetUnlockingMissionRestTime(int chapter, int id)
    {
        for (int i = 0; i < m_unlockingMissions.Count; ++i)
        {
            UnlockingMission m = m_unlockingMissions[i];
            if (m.chapter == chapter && m.id == id)
            {
                int endTick = m.startTick + m_chapters[chapter - 1].missions[id].cd * 1000;
                return (endTick - Environment.TickCount) / 1000;
            }
        }
        return 0;
    }
    /// <summary>
    /// True for any mission in the chapter's highest step, not just a single one.
    /// </summary>
    public bool IsChapterLastMission(int chapter, int id)
    {
        if (chapter - 1 < 0 || chapter - 1 >= m_chapters.Count)
        {
            return false;
        }
        Chapter c = m_chapters[chapter - 1];
        if (id / 100 == c.max)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Caps the chapter at the number of chapters. With 5 chapters and current chapter 6, it
    /// returns 5.
    /// </summary>
    public int GetCurChapterAvailable()
    {
        if (m_currentChapter >= m_chapters.Count)
        {
            return m_chapters.Count;
        }
        return m_currentChapter;
    }
}
