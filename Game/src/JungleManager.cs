/*
 * Tracks which jungle ids have been cleared and which have been shown, in two int sets stored
 * under the DB keys "JungleClear" and "JungleShow" and mirrored as strings on LocalUser.Current.
 * The constructor loads both sets from the DB. Live Jungle components register by id, and Clear or
 * Show updates a registered component and its set. Changes reach storage only when SaveData runs,
 * either directly or through SyncDataFromServer, which merges the server strings into the local
 * sets.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class JungleManager : SingletonClass<JungleManager> 
{
	/// <summary>
	/// An id in both sets counts only as cleared, because IsShow excludes cleared ids.
	/// </summary>
	HashSet<int> m_clear = new HashSet<int> ();
	HashSet<int> m_show = new HashSet<int> ();
    /// <summary>
    /// Clear and Show act only on ids registered here and silently ignore all other ids.
    /// </summary>
    Dictionary<int, Jungle> m_jungles = new Dictionary<int, Jungle>();

    public JungleManager(){
        if( DB.HasKey( "JungleClear" ) ){
            int[] ids = DB.GetIntArray( "JungleClear" );
            for( int i = 0 ; i < ids.Length ; i ++){
                m_clear.Add( ids[ i ] );
            }
        }

        if( DB.HasKey( "JungleShow" ) ){
            int[] ids = DB.GetIntArray( "JungleShow" );
            for( int i = 0 ; i < ids.Length ; i ++){
                m_show.Add( ids[ i ] );
            }
        }
    }

    public void ClearData()
    {
        m_clear.Clear();
        m_show.Clear();

        // Only the DB keys are deleted; the string copies on LocalUser.Current keep their values.
        DB.DeleteKey("JungleClear");
        DB.DeleteKey("JungleShow");
    }

    /// <summary>
    /// The merge is a union: server ids are added and local ids are never removed. isChanged is
    /// only ever set to true, so the caller's value survives when nothing new arrives. Saving also
    /// writes the merged sets back to the server strings.
    /// </summary>
    public void SyncDataFromServer(ref bool isChanged)
    {
        bool anyAdded = false;

        int[] ids = Util.StringToIntArray(LocalUser.Current.JungleClear_Server);
        if (ids != null && ids.Length > 0)
        {
            for (int i = 0; i < ids.Length; i++)
            {
                if (!m_clear.Contains(ids[i]))
                {
                    m_clear.Add(ids[i]);
                    anyAdded = true;
                    isChanged = true;
                }
            }
        }

        ids = Util.StringToIntArray(LocalUser.Current.JungleShow_Server);
        if (ids != null && ids.Length > 0)
        {
            for (int i = 0; i < ids.Length; i++)
            {
                if (!m_show.Contains(ids[i]))
                {
                    m_show.Add(ids[i]);
                    anyAdded = true;
                    isChanged = true;
                }
            }
        }

        if (anyAdded)
        {
            SaveData();
        }
    }

    public void AddJungleComponent( int id, Jungle jungle ){
        // A second registration for the same id is ignored, so the first component is kept.
        if( !m_jungles.ContainsKey( id ) ){
            m_jungles.Add( id, jungle );
        }
    }

    public void NotifyDestroyComponent( int id ){
        m_jungles.Remove( id );
    }

    public bool IsClear( int id ){
        return m_clear.Contains( id );
    }

    public bool IsShow( int id ){
        return m_show.Contains( id ) && !m_clear.Contains( id );
    }

    public void Clear( int id ){
        if( !m_jungles.ContainsKey( id ) ){
            return;
        }

        m_jungles[ id ].Clear();

        // The id is recorded only after the component's own Clear has run, and it is persisted
        // only by a later SaveData.
        m_clear.Add( id );
    }

    public void Show( int id ){
        if( !m_jungles.ContainsKey( id ) ){
            return;
        }

        m_jungles[ id ].Show();

        m_show.Add( id );
    }

    public void SaveData(){
        int[] ids = m_clear.ToArray();
        DB.SetIntArray( "JungleClear", ids );
        LocalUser.Current.JungleClear_Server = Util.IntArrayToString(ids);

        ids = m_show.ToArray();
        DB.SetIntArray( "JungleShow", ids );
        LocalUser.Current.JungleShow_Server = Util.IntArrayToString(ids);
    }
}
