/*
 * On Start, loads the Resources texture at path plus the current language name into the UITexture.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeUITexture : MonoBehaviour
{
    public string path;

	UITexture texture;

    void Start()
    {
        string realPath = path + Localization.language;
        texture = GetComponent<UITexture>();
        texture.mainTexture = Resources.Load<Texture>(realPath);
    }

}
