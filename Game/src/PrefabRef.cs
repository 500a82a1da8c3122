using UnityEngine;

[AddComponentMenu("Game/PrefabRef")]
public class PrefabRef : MonoBehaviour
{
    public string prefabPath;

    /// <summary>
    /// Instantiates the prefab, then copies this placeholder's parent, world position and local
    /// scale onto it.
    /// </summary>
    public GameObject LoadInSameParent()
    {
        GameObject obj = LoadAtRoot();
        obj.transform.parent = transform.parent;
        obj.transform.position = transform.position;
        obj.transform.localScale = transform.localScale;
        return obj;
    }

    public GameObject LoadAtRoot()
    {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject bFx = UnityEngine.Object.Instantiate(prefab) as GameObject;
        return bFx;
    }

    /// <summary>
    /// Needs MapGlobal.Awake to have run, since it supplies renderTargetParent.
    /// </summary>
    public GameObject LoadAtRenderTarget()
    {
        GameObject prefab = LoadAtRoot();
        prefab.transform.parent = MapGlobal.renderTargetParent;
        return prefab;
    }

	public virtual string GetPrefabRefEditName()
	{
		return "Prefab";
	}
}
