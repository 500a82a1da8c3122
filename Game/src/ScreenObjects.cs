/*
 * A singleton registry of transforms that can be hidden by moving them far away and later put back
 * at the local position they had when registered. Add returns an integer handle, Remove frees it,
 * and freed handles are reused.
 */
using UnityEngine;
using System.Collections.Generic;

class ScreenObjects
{
    /// <summary>
    /// originPos is captured once, in Add, so moving the object in the meantime does not change
    /// where MoveIn puts it back.
    /// </summary>
    class Data
    {
        public Vector3 originPos;
        public Transform trans;
    }
    private static ScreenObjects instance;
    List<Data> m_datas = new List<Data>();
    List<int> m_emptyIndex = new List<int>();

    private ScreenObjects()
    {
    }

    public static ScreenObjects Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ScreenObjects();
            }
            return instance;
        }
        private set
        { }
    }

    /// <summary>
    /// The most recently freed slot is reused first: if slots 2 and then 5 are removed, the next
    /// Add returns 5.
    /// </summary>
    public int Add(Transform trans)
    {
        Data data = new Data();
        data.originPos = trans.localPosition;
        data.trans = trans;

        if (m_emptyIndex.Count > 0)
        {
            int index = m_emptyIndex[m_emptyIndex.Count - 1];
            m_datas[index] = data;
            m_emptyIndex.RemoveAt(m_emptyIndex.Count - 1);
            return index;
        }
        else
        {
            m_datas.Add(data);
        }
        return m_datas.Count - 1;
    }

    /// <summary>
    /// The slot is nulled rather than removed, so the other handles keep their indices.
    /// </summary>
    public void Remove(int index)
    {
        if (index >= 0 && index < m_datas.Count)
        {
            m_datas[index] = null;
            m_emptyIndex.Add(index);
        }
    }

    public void MoveIn(int index)
    {
        if (index >= 0 && index < m_datas.Count)
        {
            m_datas[index].trans.localPosition = m_datas[index].originPos;
        }
    }

    /// <summary>
    /// The object stays active; it is only moved to a far local offset.
    /// </summary>
    public void MoveOut(int index)
    {
        if (index >= 0 && index < m_datas.Count)
        {
            m_datas[index].trans.localPosition = new Vector3(100000f, 100000f);

        }
    }

}
