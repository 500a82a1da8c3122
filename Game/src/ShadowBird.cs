/*
 * Wraps a clone of a template object placed under the template's parent, exposing its "Body"
 * sprite and a toggle for whether it is shown.
 */
using UnityEngine;

public class ShadowBird
{
    public GameObject gameObject;
    public Transform transform;
    public UISprite body;

    public ShadowBird(GameObject obj)
    {
        this.gameObject = GameObject.Instantiate(obj);
        this.transform = gameObject.transform;
        this.transform.parent = obj.transform.parent;
        // Setting parent keeps the world transform, so the local scale is copied again afterward
        // to match the template.
        this.transform.localScale = obj.transform.localScale;
        this.body = UIToolkits.FindComponent<UISprite>(transform, "Body");
    }

    public void SetActive(bool b)
    {
        this.gameObject.SetActive(b);
    }
}
