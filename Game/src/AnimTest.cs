/*
 * Attaches item prefabs to named bones of a rig for animation tests. Start builds the bone map
 * from boneRef and then calls Init so subclasses can set up. LoadItem puts a new instance under
 * the bone that matches the prefab name and records it, so DestroyAllItems can remove every loaded
 * item. Subclasses report the animation to play through GetAnim.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class AnimTest : MonoBehaviour {
    public RoleBonesRef boneRef;
    [HideInInspector]
    List<GameObject> m_items = new List<GameObject>();
    [NonSerialized]
    public Dictionary<string, GameObject> bones = new Dictionary<string, GameObject>();
    public Animator animator;
	// Use this for initialization
	void Start () {
        for (int i = 0; i < boneRef.bonesRef.Length; ++i)
        {
            // The key is the bone name without its first six characters. Two bones that give the
            // same key make Add throw.
            string name = boneRef.bonesRef[i].name.Substring(6);

            bones.Add(name, boneRef.bonesRef[i].gameObject);
        }
        Init();
	}
    
    public GameObject LoadItem(GameObject prefab)
    {
        // The prefab name, minus its first six characters, must equal a bone key, or the bones
        // lookup below throws.
        string type = prefab.name.Substring(6);

        var item = GameObject.Instantiate(prefab);
        item.transform.parent = bones[type].transform;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item.transform.localRotation = Quaternion.Euler(0, 0.0f, 0);
        m_items.Add(item);
        return item;
    }

    public void DestroyAllItems()
    {
        for (int i = 0; i < m_items.Count; ++i)
        {
            DestroyImmediate(m_items[i].gameObject);
        }
        m_items.Clear();
    }
    virtual public void Init()
    {
    }

    abstract public int GetAnim();
}
