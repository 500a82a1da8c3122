/*
 * Instantiates the prefab at prefabPath from Resources at the scene root, beside this object, or
 * under the map's render-target parent.
 */
using UnityEngine;

[AddComponentMenu("Game/PrefabRef")]
public class PrefabRef : MonoBehaviour
{
    public string prefabPath;

    /// <summary>
    /// World position is set after parenting so it matches this object exactly, while local scale
    /// is copied as is.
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
        return UnityEngine.Object.Instantiate(prefab);
    }

    public GameObject LoadAtRenderTarget()
    {
        GameObject obj = LoadAtRoot();
        obj.transform.parent = MapGlobal.renderTargetParent;
        return obj;
    }

	public virtual string GetPrefabRefEditName()
	{
		return "Prefab";
	}
}
