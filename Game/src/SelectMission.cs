/*
 * Runs multiple-choice mission questions. Get parses and caches a question text file per mission
 * id. Select checks an answer and plays the matching story; a correct answer finishes the mission,
 * and a wrong one is recorded. Wrong answers live in m_selected, keyed by mission id. SaveSelect
 * persists them to DB and LocalUser.SelectMission_Server as "id,answer,answer|id,..."; the
 * constructor reads that back, and SyncDataFromServer merges the server copy in. Get must run
 * before Select for the same id, since Select reads the cache directly.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class SelectMission : SingletonClass<SelectMission> {

    public class Data {
        public int correctId;
        public string head;
        public string dialog;
        public string title;
        public string image;
        public List<string> answers;

        public Data() {
            answers=new List<string>();
        }
    }

    /// <summary>
    /// Parsed questions are cached by mission id alone; the chapter used in the file name at first
    /// load is not part of the key.
    /// </summary>
    Dictionary<int,Data> m_datas=new Dictionary<int,Data>();
    /// <summary>
    /// Wrong answers already chosen, per mission id; a mission's entry is removed once it is
    /// answered correctly.
    /// </summary>
    Dictionary<int,HashSet<int>> m_selected=new Dictionary<int,HashSet<int>>();

    public SelectMission() {
        if(DB.HasKey("SelectMission")) {
            // Each row holds the mission id first, then its recorded answer ids.
            int[][] rows=Util.StringToIntArray2(DB.GetString("SelectMission"));
            for(int i=0;i<rows.Length;i++) {
                int key=rows[i][0];
                HashSet<int> set=new HashSet<int>();
                for(int j=1;j<rows[i].Length;j++) {
                    set.Add(rows[i][j]);
                }
                m_selected.Add(key,set);
            }
        }
    }

    public void ClearData() {
        m_selected.Clear();
        DB.DeleteKey("SelectMission");
    }

    /// <summary>
    /// Merges by union: server answers are added and local ones are never removed. isChanged is
    /// only ever set to true here, never reset, so a caller can pass one flag through several
    /// syncs. Saves only when something was added.
    /// </summary>
    public void SyncDataFromServer(ref bool isChanged) {
        bool localChanged=false;
        int[][] serverArray=Util.StringToIntArray2(LocalUser.Current.SelectMission_Server);
        if(serverArray!=null&&serverArray.Length>0) {
            for(int i=0;i<serverArray.Length;i++) {
                int key=serverArray[i][0];
                if(!m_selected.ContainsKey(key)) {
                    m_selected.Add(key,new HashSet<int>());
                }
                HashSet<int> set=m_selected[key];
                for(int j=1;j<serverArray[i].Length;j++) {
                    if(!set.Contains(serverArray[i][j])) {
                        set.Add(serverArray[i][j]);
                        localChanged=true;
                        isChanged=true;
                    }
                }
            }
        }
        if(localChanged) {
            SaveSelect();
        }
    }

    public Data Get(int id) {
        if(m_datas.ContainsKey(id)) {
            return m_datas[id];
        }

        Data data=new Data();
        // For example, chapter 2 with id 305 loads "QA2-3-5".
        string filename=string.Format("QA{0}-{1}-{2}",CastleMissionManager.Singleton.CurrentChapter,id/100,id%100);
        string text=ResourceManager.Singleton.LoadTextFile(filename);
        using(StringReader reader=new StringReader(text)) {
            string line=reader.ReadLine();

            while(line!=null) {
                // Splits only at the first '=' so values may contain '='. A blank line or one
                // without '=' holds no value and is skipped.
                string[] parts=line.Split(new string[] { "=" },2,StringSplitOptions.RemoveEmptyEntries);
                if(parts.Length<2) {
                    line=reader.ReadLine();
                    continue;
                }
                string key=parts[0].Trim();
                string value=parts[1].Trim();

                // Stored 0-based: a file value of 2 becomes 1, the form Select compares answerId
                // against.
                if(key=="correctId") {
                    data.correctId=int.Parse(value)-1;
                } else if(key=="head") {
                    data.head=value;
                } else if(key=="dialog") {
                    data.dialog=value;
                } else if(key=="title") {
                    data.title=value;
                } else if(key=="image") {
                    data.image=value;
                } else if(key.StartsWith("answer")) {
                    int answerNumber=int.Parse(key.Substring(6));
                    while(data.answers.Count<answerNumber) {
                        data.answers.Add(string.Empty);
                    }
                    data.answers[answerNumber-1]=value;
                }
                line=reader.ReadLine();
            }
        }

        m_datas.Add(id,data);
        return data;
    }

    public bool IsSelected(int missionId,int answerId) {
        if(m_selected.ContainsKey(missionId)&&m_selected[missionId].Contains(answerId)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// answerId is 0-based, and the method returns true for the correct answer. The story variant
    /// follows the answer index for both outcomes; only a wrong answer triggers an upload through
    /// UserData.
    /// </summary>
    public bool Select(int chapter,int missionId,int answerId) {
        if(GameEnviroment.Instance.EnableGA) {
            string curEvent=string.Format("SelectMission:{0}-{1},answer{2}",chapter,missionId,answerId);
            GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent(curEvent);
        }
        Data data=m_datas[missionId];
        if(data.correctId==answerId) {
            // A solved mission keeps no wrong-answer record, so its entry is dropped before
            // saving.
            if(m_selected.ContainsKey(missionId)) {
                m_selected.Remove(missionId);
            }
            SaveSelect();
            CastleMissionManager.Singleton.FinishMission(missionId,null);
            StoryManager.Singleton.SelectionStory(chapter,missionId,answerId);
            return true;
        } else {
            if(m_selected.ContainsKey(missionId)) {
                m_selected[missionId].Add(answerId);
            } else {
                HashSet<int> set=new HashSet<int>();
                set.Add(answerId);
                m_selected.Add(missionId,set);
            }
            SaveSelect();
            StoryManager.Singleton.SelectionStory(chapter,missionId,answerId);
            UserData.Singleton.UploadUserData();
            return false;
        }
    }

    /// <summary>
    /// An empty state deletes the key and clears the server string. Otherwise entries are joined
    /// with '|' and each answer follows its key after ',', so {305: {1, 2}} becomes "305,1,2".
    /// Answer order follows HashSet enumeration.
    /// </summary>
    public void SaveSelect() {
        if(m_selected.Count==0) {
            DB.DeleteKey("SelectMission");
            LocalUser.Current.SelectMission_Server=string.Empty;
        } else {
            System.Text.StringBuilder sb=new System.Text.StringBuilder();
            bool isFirst=true;
            foreach(KeyValuePair<int,HashSet<int>> kv in m_selected) {
                if(isFirst) {
                    isFirst=false;
                } else {
                    sb.Append('|');
                }
                sb.Append(kv.Key);
                foreach(int answerId in kv.Value) {
                    sb.Append(',');
                    sb.Append(answerId);
                }
            }
            LocalUser.Current.SelectMission_Server=sb.ToString();
            DB.SetString("SelectMission",LocalUser.Current.SelectMission_Server);
        }
    }
}
