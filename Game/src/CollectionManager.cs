/*
 * Keeps the set of collected item ids alongside the collection table loaded from config, which
 * maps ids to sprite names. Every change to the collected set is saved both to local storage and
 * to the user's server field. Syncing from the server only adds ids and never removes local ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollectionManager : SingletonClass<CollectionManager>
{
    public class Collection
    {
        public int id;
        public string spriteName;
    }
    #region MemberVariables
    /// <summary>
    /// Ids collected by the player; as a set, collecting the same id twice has no effect beyond
    /// saving again.
    /// </summary>
    private HashSet<int> m_collected = new HashSet<int>();
    private Dictionary<int, Collection> m_collectionData = new Dictionary<int, Collection>();
    #endregion

    #region Props

    public int TotalNum
    {
        get
        {
            return m_collectionData.Count;
        }
        private set { }
    }

    #endregion

    public CollectionManager()
    {
        if (DB.HasKey("CollectionCollected"))
        {
            int[] storedIds = DB.GetIntArray("CollectionCollected");
            for (int i = 0; i < storedIds.Length; ++i)
            {
                m_collected.Add(storedIds[i]);
            }
        }
        CapsConfig.LoadConfigFile("Collection", v => {
            Collection c = new Collection();
            c.id = int.Parse(v[0]);
            c.spriteName = v[1];
            m_collectionData.Add(c.id, c);
        });
    }

    // while user import ranking, the newest data would be saved in remote cloud, use this function to sync with local data
    public void ClearData()
    {
        this.m_collected.Clear();
        DB.DeleteKey("CollectionCollected");
    }

    /// <summary>
    /// Unions the server's ids into the local set and saves only when at least one id was new.
    /// </summary>
    public void SyncDataFromServer(ref bool isChanged)
    {
        bool writedb = false;
        int[] serverIds = LocalUser.Current.CollectionCollected_Server.StringToIntArray();
        if (serverIds != null && serverIds.Length > 0)
        {
            for (int i = 0; i < serverIds.Length; ++i)
            {
                if (!m_collected.Contains(serverIds[i]))
                {
                    m_collected.Add(serverIds[i]);
                    writedb = true;
                    isChanged = true;
                }
            }
        }
        if (writedb)
        {
            SaveCollection();
        }
        
    }
    public void AddCollection(int id)
    {
        m_collected.Add(id);
        SaveCollection();
    }
    public int[] GetCollectionIds()
    {
        return m_collected.ToArray();
    }

    /// <summary>
    /// Every collected id must exist in the config table, or the dictionary lookup throws.
    /// </summary>
    public Collection[] GetCollectionDatas()
    {
        Collection[] result = new Collection[m_collected.Count];
        int[] ids = GetCollectionIds();
        for (int i = 0; i < result.Length; ++i)
        {
            result[i] = m_collectionData[ids[i]];
        }
        return result;
    }
    public Collection GetCollectionData(int id)
    {
        if (m_collectionData.ContainsKey(id))
        {
            return m_collectionData[id];
        }
        return null;
    }

    /// <summary>
    /// Writes the same id array to the server field and to local storage.
    /// </summary>
    private void SaveCollection()
    {
        int[] ids = m_collected.ToArray();
        LocalUser.Current.CollectionCollected_Server = ids.IntArrayToString();
        DB.SetIntArray("CollectionCollected", ids);
    }

    public bool HasAnyCollection()
    {
        return m_collected.Count > 0;
    }
}
