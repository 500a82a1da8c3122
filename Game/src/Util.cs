using System;
using UnityEngine;

/// <summary>
/// Shared helpers: sound, object cloning and loading, text, time and int-array text. An int array
/// as text is its values joined by '|', e.g. {3, 5} is "3|5"; a two-level one joins rows by '|'
/// and values by ',', e.g. "1,2|3".
/// </summary>
public static class Util
{
    public static void PlaySound(string name)
    {
        if (GlobalVars.UseSFX)
        {
            AudioController.Play(name);
        }
    }

    public static void PlayMusic(string name)
    {
        if (GlobalVars.UseMusic)
        {
            AudioController.PlayMusic(name);
        }
    }

    /// <summary>
    /// A clone of src under parent, with src's name, local position and scale.
    /// </summary>
    public static GameObject CopyObject(GameObject src, Transform parent)
    {
        GameObject go = UnityEngine.Object.Instantiate(src);
        go.name = src.name;
        go.transform.parent = parent;
        go.transform.localPosition = src.transform.localPosition;
        go.transform.localScale = src.transform.localScale;
        return go;
    }

    public static GameObject CreateObject(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }

    /// <summary>
    /// An instance of the prefab at resourcePath, at the origin of parent.
    /// </summary>
    public static GameObject LoadPrefabAtParent(string resourcePath, Transform parent)
    {
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(resourcePath));
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }

    /// <summary>
    /// The group's selected style (the first when none is selected) in place of the marker.
    /// </summary>
    public static GameObject LoadBuildingPrefab(EBuildingGroup group, GameObject marker)
    {
        return LoadBuildingPrefab(group, Math.Max(0, BuildingManager.Singleton.GroupSelect[(int)group]), marker);
    }

    /// <summary>
    /// The building prefab "Map/Building/&lt;group&gt;_&lt;style&gt;" (e.g. "Map/Building/Statue_0"),
    /// placed beside place: same parent, local position and scale.
    /// </summary>
    public static GameObject LoadBuildingPrefab(EBuildingGroup group, int style, GameObject place)
    {
        string name = group + "_" + style;
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Map/Building/" + name));
        go.name = name;
        go.transform.parent = place.transform.parent;
        go.transform.localPosition = place.transform.localPosition;
        go.transform.localScale = place.transform.localScale;
        go.GetComponent<Building>().buildingGroup = group;
        return go;
    }

    public static string LoadText(string fileName)
    {
        return ResourceManager.Singleton.LoadTextFile(fileName);
    }

    public static string GetLocalizeReplaceKey(string key)
    {
        return Localization.Get(key);
    }

    /// <summary>
    /// "hh:mm:ss", e.g. 3725 gives "01:02:05".
    /// </summary>
    public static string GetTimeStrHMS(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    /// <summary>
    /// "mm:ss", e.g. 125 gives "02:05".
    /// </summary>
    public static string GetTimeStrMS(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }

    public static DateTime Now()
    {
        return GlobalVars.TimeNow;
    }

    /// <summary>
    /// The ints between the separators; null or "" gives an empty array.
    /// </summary>
    public static int[] ParseStringToIntArray(string text, string[] separators)
    {
        if (string.IsNullOrEmpty(text))
        {
            return new int[0];
        }
        return Array.ConvertAll(text.Split(separators, StringSplitOptions.None), int.Parse);
    }

    public static int[] StringToIntArray(this string text)
    {
        return ParseStringToIntArray(text, new string[] { "|" });
    }

    public static string IntArrayToString(this int[] values)
    {
        return ParseIntArrayToString(values, '|');
    }

    /// <summary>
    /// Rows split on '|', values on ','; null or "" gives an empty array.
    /// </summary>
    public static int[][] StringToIntArray2(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return new int[0][];
        }
        return Array.ConvertAll(text.Split('|'), row => ParseStringToIntArray(row, new string[] { "," }));
    }

    public static string ParseIntArrayToString(int[] values, char separator)
    {
        return string.Join(separator.ToString(), values);
    }

    /// <summary>
    /// Element-wise sum, as long as the longer array.
    /// </summary>
    public static int[] ArrayAdd(int[] a, int[] b)
    {
        int[] sum = new int[Math.Max(a.Length, b.Length)];
        for (int i = 0; i < sum.Length; i++)
        {
            sum[i] = ValueAt(a, i) + ValueAt(b, i);
        }
        return sum;
    }

    /// <summary>
    /// Whether both arrays hold the same value at index; a value past the end counts as 0.
    /// </summary>
    public static bool ArrayValueEqual(int[] a, int[] b, int index)
    {
        return ValueAt(a, index) == ValueAt(b, index);
    }

    public static Position VectorToPosition(Vector2 v)
    {
        return new Position((int)v.x, (int)v.y);
    }

    /// <summary>
    /// Asks for confirmation, then overwrites the player's server copy with a blank profile; the
    /// local profile stays.
    /// </summary>
    public static void ClearServerDataAlert()
    {
        UIMessageBox.MessageMode = UIMessageBox.ButtonMode.LeftOk_RightCancle;
        UIMessageBox.ShowConfirm("Clear the server data?", true, () =>
        {
            CastleApplication.Singleton.mCurGameState.ClosePopUpWindow();
            LocalUser local = LocalUser.Current;
            // The upload reads its values from LocalUser.Current at the call.
            LocalUser.Current = new LocalUser();
            CloudLoginManager.Instance.UploadUserData(null, null);
            LocalUser.Current = local;
        }, () =>
        {
            CastleApplication.Singleton.mCurGameState.ClosePopUpWindow();
        }, "OK", "Cancel", "UIMessageTitle");
    }

    private static int ValueAt(int[] values, int index)
    {
        return index < values.Length ? values[index] : 0;
    }
}
