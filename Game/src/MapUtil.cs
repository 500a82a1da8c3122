using UnityEngine;

/// <summary>
/// Map helpers: object copies and the depth of a map position (lower on the map draws in front).
/// </summary>
public static class MapUtil
{
    /// <summary>
    /// Depth steps per map unit, so one grid cell (1 unit) is 100 depth.
    /// </summary>
    private const int DepthPerUnit = 100;

    /// <summary>
    /// Clones src under parent, keeping its name and local placement.
    /// </summary>
    public static GameObject CopyObject(GameObject src, Transform parent)
    {
        GameObject obj = Object.Instantiate(src);
        obj.name = src.name;
        obj.transform.parent = parent;
        obj.transform.localPosition = src.transform.localPosition;
        obj.transform.localRotation = src.transform.localRotation;
        obj.transform.localScale = src.transform.localScale;
        return obj;
    }

    public static int GetDepthByTransform(Transform trans, int offset)
    {
        return GetDepthByPosition(trans.localPosition) + offset;
    }

    public static int GetDepthByPosition(Vector3 position)
    {
        return -(int)(position.y * DepthPerUnit);
    }
}
