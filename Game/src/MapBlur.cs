/*
 * Full-screen image effect that draws each rendered frame through a material built from
 * blurShader.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// A custom image post effect
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Experimental/MapBlur")]
public class MapBlur : MonoBehaviour
{
  /// <summary>
  /// Shared by all MapBlur instances and built from whichever instance's shader reaches the getter
  /// first. OnDisable destroys it, and the getter then builds a new one on next use.
  /// </summary>
  private static Material m_Material = null;
  public Shader blurShader;

  protected Material material
  {
    get
    {
      if (MapBlur.m_Material == null)
      {
        MapBlur.m_Material = new Material(this.blurShader);
        MapBlur.m_Material.hideFlags = HideFlags.DontSave;
      }
      return MapBlur.m_Material;
    }
  }

  protected void OnDisable()
  {
    if (!(bool) MapBlur.m_Material)
      return;
    Object.DestroyImmediate(MapBlur.m_Material);
  }

  protected void Start()
  {
    // The component disables itself when image effects, the shader, or support for that shader are
    // missing.
    if (!SystemInfo.supportsImageEffects)
      this.enabled = false;
    else if (!(bool) this.blurShader || !this.material.shader.isSupported)
      this.enabled = false;
  }

  private void OnRenderImage(RenderTexture source, RenderTexture destination)
  {
    Graphics.Blit(source, destination, this.material);
  }
}
