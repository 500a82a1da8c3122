using System;
using UnityEngine;

/// <summary>
/// The camera that bakes the board outline into a texture. Render textures are not supported
/// here, so GameZone keeps the live outline sprites.
/// </summary>
public class RenderTex : MonoBehaviour
{
    public UIAtlas atlas;
    public Texture Screen;

    public static bool IsSuppoort()
    {
        return false;
    }

    /// <summary>
    /// Captures the clip root into Screen, then calls onClipped. Nothing is drawn here, so Screen
    /// keeps its texture.
    /// </summary>
    public void Clip(Action onClipped)
    {
        onClipped();
    }
}
