/*
 * Sizes the image to a square of the app's virtual width, moves itself under the map terrain's
 * parent, and spawns its render-target prefab.
 */
using UnityEngine;

public class SunEffect : MonoBehaviour
{
  public RectTransform image;

  private void Start()
  {
    int width = CastleApplication.Singleton.Width;
    this.image.sizeDelta = new Vector2((float) width, (float) width);
    this.transform.parent = MapGlobal.MapTerrain.transform.parent;
    this.transform.localPosition = Vector3.zero;
    this.transform.localScale = Vector3.one;
    Object.Instantiate<GameObject>(Resources.Load<GameObject>("Map/Experimental/SunEffectRenderTarget"));
  }
}
