/*
 * Reuses copies of prefabs instead of destroying them. Copies are keyed either by a resource path,
 * whose prefab LoadPrefab loads once and caches, or by a template object. CreateCopy records each
 * copy's key in m_keyOf, FreeToPool hides a recorded copy and files it under that key, and
 * TakeOrCreate hands a freed copy back before making a new one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled copies of effect prefabs, kept per resource path or per template object. Freed copies
/// are hidden and handed out again instead of being destroyed.
/// </summary>
public class GameObjectPool
{
    public enum CacheLevel
    {
        NoRelease,
        Cache5min,
    }

    private static GameObjectPool m_instance;

    public static GameObjectPool Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObjectPool();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Prefabs by resource path, filled by LoadPrefab; IsCacheResource is true once PreLoadResource
    /// or InstantiateResource has run for a path.
    /// </summary>
    private Dictionary<string, GameObject> m_prefabs = new Dictionary<string, GameObject>();
    // Free copies by their key: a resource path or a template object.
    private Dictionary<object, List<GameObject>> m_free = new Dictionary<object, List<GameObject>>();
    /// <summary>
    /// Key of every copy the pool made; FreeToPool destroys an object that is not in here instead
    /// of pooling it.
    /// </summary>
    private Dictionary<GameObject, object> m_keyOf = new Dictionary<GameObject, object>();

    public void PreLoadResource(string path, Transform parent, int count, CacheLevel level)
    {
        List<GameObject> free = GetFreeList(path);
        // Tops the free list up to count free copies rather than adding count more: with 2 free
        // and count 5, three copies are made; with 5 or more free, none are.
        for (int i = free.Count; i < count; i++)
        {
            GameObject go = CreateCopy(path, LoadPrefab(path));
            go.transform.parent = parent;
            go.SetActive(false);
            free.Add(go);
        }
    }

    public bool IsCacheResource(string path)
    {
        return m_prefabs.ContainsKey(path);
    }

    public GameObject InstantiateResource(string path, CacheLevel level)
    {
        return TakeOrCreate(path, LoadPrefab(path));
    }

    public GameObject Instantiate(GameObject original, CacheLevel level)
    {
        return TakeOrCreate(original, original);
    }

    public bool IsCacheObject(GameObject go)
    {
        return m_keyOf.ContainsKey(go);
    }

    public void FreeToPool(GameObject go)
    {
        object key;
        // Objects the pool did not make are destroyed.
        if (!m_keyOf.TryGetValue(go, out key))
        {
            Object.Destroy(go);
            return;
        }
        go.SetActive(false);
        List<GameObject> free = GetFreeList(key);
        // Freeing the same copy twice must not list it twice, or TakeOrCreate would hand one
        // object to two callers.
        if (!free.Contains(go))
        {
            free.Add(go);
        }
    }

    public void FreeToPool(Transform trans)
    {
        FreeToPool(trans.gameObject);
    }

    private GameObject LoadPrefab(string path)
    {
        GameObject prefab;
        // The lookup result is cached even when it is null, so Resources.Load runs once per path.
        if (!m_prefabs.TryGetValue(path, out prefab))
        {
            prefab = Resources.Load(path) as GameObject;
            m_prefabs.Add(path, prefab);
        }
        return prefab;
    }

    private GameObject TakeOrCreate(object key, GameObject original)
    {
        List<GameObject> free = GetFreeList(key);
        // The most recently freed copy is taken first; it comes back inactive, as FreeToPool or
        // PreLoadResource left it, so the caller must show it.
        while (free.Count > 0)
        {
            GameObject go = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            // A copy destroyed with its parent is dropped.
            if (go != null)
            {
                return go;
            }
            m_keyOf.Remove(go);
        }
        return CreateCopy(key, original);
    }

    private GameObject CreateCopy(object key, GameObject original)
    {
        GameObject go = Object.Instantiate(original);
        // Recording the key is what lets FreeToPool put this copy back on the right list.
        m_keyOf.Add(go, key);
        return go;
    }

    private List<GameObject> GetFreeList(object key)
    {
        List<GameObject> free;
        // A list is made on the first use of a key and is never removed, so an emptied key keeps
        // its list.
        if (!m_free.TryGetValue(key, out free))
        {
            free = new List<GameObject>();
            m_free.Add(key, free);
        }
        return free;
    }
}
