using System;
using UnityEngine;

/// <summary>
/// The camera that bakes the board outline into a texture, where the device supports render
/// textures; otherwise GameZone keeps the live outline sprites.
/// </summary>
public class RenderTex : MonoBehaviour
{
    public UIAtlas atlas;
    public Texture Screen;

    public static bool IsSuppoort()
    {
        return SystemInfo.supportsRenderTextures;
    }

    /// <summary>
    /// Captures the clip root, as this camera sees it, into Screen, then calls onClipped.
    /// </summary>
    public void Clip(Action onClipped)
    {
        Camera cam = GetComponent<Camera>();
        cam.targetTexture = new RenderTexture(UnityEngine.Screen.width, UnityEngine.Screen.height, 0);
        cam.Render();
        Screen = cam.targetTexture;
        cam.targetTexture = null;
        onClipped();
    }
}
