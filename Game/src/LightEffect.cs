/*
 * Brightens the ambient light to 0.8 grey when the experimental effect is on; otherwise it
 * disables the assigned light's object.
 */
using UnityEngine;

public class LightEffect : MonoBehaviour
{
  public Light light;

  private void Start()
  {
    if (CastleEnviroment.Instance.ExperimentalEffect)
      RenderSettings.ambientLight = new Color(0.8f, 0.8f, 0.8f);
    else
      this.light.gameObject.SetActive(false);
  }
}
