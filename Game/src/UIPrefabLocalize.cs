/*
 * On Start, loads the prefab at path plus the current language under this object. Load can also be
 * called with another language.
 */
using UnityEngine;

public class UIPrefabLocalize : MonoBehaviour
{
    public string path;

    void Start()
    {
        Load(Localization.language);
    }

    public GameObject Load(string language)
    {
        return Util.LoadPrefabAtParent(path + language, this.transform);
    }
}
