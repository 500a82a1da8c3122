using System.Collections.Generic;
using UnityEngine;

namespace TiledMap
{
    /// <summary>
    /// Keeps the map objects back to front by map depth and applies that as their child order: among
    /// siblings the one lower on the map comes later and is drawn in front.
    /// </summary>
    public class MapObjectSort : SingletonClass<MapObjectSort>
    {
        private class SortedObject
        {
            public Transform trans;
            public int depth;
        }

        private List<SortedObject> m_objects = new List<SortedObject>();

        public SortedPanel SortedPanel { get; set; }

        /// <summary>
        /// Called on each map load: drops the objects of the previous map, keeps those already added by the new one.
        /// </summary>
        public void Init()
        {
            m_objects.RemoveAll(o => o.trans == null);
        }

        /// <summary>
        /// Adds the object, or moves it if it is already sorted; equal depths keep the order they were added in.
        /// </summary>
        public void AddObject(Transform trans, int depth)
        {
            m_objects.RemoveAll(o => o.trans == trans);
            int i = 0;
            while (i < m_objects.Count && m_objects[i].depth <= depth)
            {
                i++;
            }
            m_objects.Insert(i, new SortedObject { trans = trans, depth = depth });
            foreach (SortedObject o in m_objects)
            {
                o.trans.SetAsLastSibling();
            }
        }

        public void RemoveObject(GameObject obj)
        {
            m_objects.RemoveAll(o => o.trans == obj.transform);
        }
    }
}
