/*
 * On Start, shows the sprite named namePref followed by the current language and sizes it
 * pixel-perfect.
 */
using UnityEngine;


public class LocalizeUISprite : MonoBehaviour
{
    public string namePref;


    void Start()
    {
        UISprite spr = GetComponent<UISprite>();

        spr.spriteName = namePref + Localization.language;
        spr.MakePixelPerfect();
    }
}
