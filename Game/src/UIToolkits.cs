using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NGUI helpers: child lookup by name and path, click handlers, clones and screen positions.
/// </summary>
public static class UIToolkits
{
    /// <summary>
    /// The first child named name anywhere below trans (depth first); else the child at that path.
    /// </summary>
    public static Transform FindChild(Transform trans, string name)
    {
        foreach (Transform child in trans.GetComponentsInChildren<Transform>(true))
        {
            if (child != trans && child.name == name)
            {
                return child;
            }
        }
        return trans.Find(name);
    }

    /// <summary>
    /// The T on the child at path.
    /// </summary>
    public static T FindComponent<T>(Transform trans, string path) where T : Component
    {
        return trans.FindChild<T>(path);
    }

    /// <summary>
    /// Adds every T on trans and below, inactive ones too, to result.
    /// </summary>
    public static void FindComponents<T>(Transform trans, List<T> result) where T : Component
    {
        result.AddRange(trans.GetComponentsInChildren<T>(true));
    }

    /// <summary>
    /// Makes callback the object's one click handler, replacing any earlier one.
    /// </summary>
    public static void AddChildComponentMouseClick(GameObject go, EventDelegate.Callback callback)
    {
        UIEventListener.Get(go).onClick = delegate { callback(); };
    }

    /// <summary>
    /// A clone beside go: same parent, name, local position and scale.
    /// </summary>
    public static GameObject Instantiate(GameObject go)
    {
        return Util.CopyObject(go, go.transform.parent);
    }

    public static Vector2 GetUIObjectScreenPos(Transform trans, Camera camera)
    {
        return GetUIObjectScreenPos(trans.position, camera);
    }

    /// <summary>
    /// The screen position in the app's Width x Height pixels, top edge at y = 0 and lower points
    /// negative (as GameUtil.GetUIObjectScreenPos does for its camera rect).
    /// </summary>
    public static Vector2 GetUIObjectScreenPos(Vector3 position, Camera camera)
    {
        Vector3 screenPos = camera.WorldToScreenPoint(position);
        float x = screenPos.x * BaseApplication.BaseSingleton.Width / Screen.width;
        float y = screenPos.y * BaseApplication.BaseSingleton.Height / Screen.height;
        return new Vector2(x, (int)(y - BaseApplication.BaseSingleton.Height));
    }
}
