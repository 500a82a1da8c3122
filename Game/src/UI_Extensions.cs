using UnityEngine;

/// <summary>
/// Extension methods for NGUI windows: typed child lookup, local position setters and click
/// handlers.
/// </summary>
public static class UI_Extensions
{
    /// <summary>
    /// The T on the child at path.
    /// </summary>
    public static T FindChild<T>(this Transform trans, string path) where T : Component
    {
        return trans.Find(path).GetComponent<T>();
    }

    public static void LocalPositionX(this Component c, float x)
    {
        Vector3 pos = c.transform.localPosition;
        c.transform.localPosition = new Vector3(x, pos.y, pos.z);
    }

    public static void LocalPositionY(this Component c, float y)
    {
        Vector3 pos = c.transform.localPosition;
        c.transform.localPosition = new Vector3(pos.x, y, pos.z);
    }

    public static void AddChildComponentMouseClick(this GameObject go, EventDelegate.Callback callback)
    {
        UIToolkits.AddChildComponentMouseClick(go, callback);
    }

    public static void AddChildComponentMouseClick(this Transform trans, string child, EventDelegate.Callback callback)
    {
        UIToolkits.AddChildComponentMouseClick(trans.Find(child).gameObject, callback);
    }
}
