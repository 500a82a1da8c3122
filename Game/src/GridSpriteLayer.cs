/*
 * Builds a named, empty parent beside a template object, places a clone of the template under it,
 * and exposes the clone's UISprite through guarded properties. The constructor creates the parent,
 * then the clone, then caches the sprite that later members read. When the clone has no UISprite,
 * the sprite getters fall back to zero, false or empty and the setters do nothing, except the
 * depth setter, which numbers the clone's child sprites. The static Destroy accepts null.
 */
using UnityEngine;

public class GridSpriteLayer
{
    private UISprite    m_img = null;
    private GameObject m_instance = null;
    private GameObject m_obj = null;

    public GridSpriteLayer(GameObject instance, string name)
    {
        m_obj = new GameObject();
        // The parent shares the template's parent, so the clone lands in the same hierarchy at
        // local origin with unit scale.
        m_obj.transform.parent = instance.transform.parent;
        m_obj.transform.localPosition = Vector3.zero;
        m_obj.transform.localScale = Vector3.one;
        m_obj.name = name;

        m_instance = GameObject.Instantiate(instance);
        m_instance.transform.parent = m_obj.transform;
        m_instance.transform.localPosition = Vector3.zero;
        m_instance.transform.localScale = Vector3.one;
        m_instance.name = "Instance";

        m_img = m_instance.GetComponent<UISprite>();
    }

    public static void Destroy(GridSpriteLayer layer)
    {
        if (layer == null)
            return;
        // With a sprite found, only that component is destroyed here; the instance object is
        // destroyed directly only when it has no sprite.
        if (layer.m_img != null)
            GameObject.Destroy(layer.m_img);
        else if (layer.m_instance != null)
        {
            GameObject.Destroy(layer.m_instance);
        }
        
        if (layer.m_obj != null)
            GameObject.Destroy(layer.m_obj);
    }
    public void SetScale(Vector3 scale)
    {
        if (m_img != null)
            m_img.transform.localScale = scale;

    }
    public void MakePixelPerfect()
    {
        if(m_img != null)
            m_img.MakePixelPerfect();
    }
    public int depth
    {
        // Reads 0 without a root sprite, even after the setter has given child sprites their
        // depths.
        get { return (m_img == null) ? 0 : m_img.depth; }
        set
        {
            if(m_img != null)
                m_img.depth = value;
            else
            {
                // Each direct child sprite gets value plus its index, e.g. value 10 gives children
                // 0, 1 and 2 depths 10, 11 and 12, so later children draw above earlier ones;
                // children without a UISprite are skipped but still use up an index.
                for(int n = 0; n < m_instance.transform.childCount;n++)
                {
                    var child = m_instance.transform.GetChild(n);
                    var img = child.GetComponent<UISprite>();
                    if (img != null)
                        img.depth = value+n;
                }
            }
        }
    }

    public void MarkAsChanged()
    {
        if (m_img != null)
            m_img.MarkAsChanged();
    }
    
    public bool enabled
    {
        get
        {
            if (m_img == null)
                return false;
            return m_img.enabled;
        }
        set {
            if (m_img != null)
                m_img.enabled = value;
        }
    }
    public int width
    {
        get { return (m_img == null) ? 0 : m_img.width; }
        set { if (m_img != null) m_img.width = value; }
    }

    public int height
    {
        get { return (m_img == null) ? 0 : m_img.height; }
        set { if (m_img != null) m_img.height = value; }
    }
    public string spriteName
    {
        get { return (m_img == null) ? string.Empty  : m_img.spriteName; }
        set { if (m_img != null) m_img.spriteName = value; }
    }
    public GameObject gameObject
    {
        get
        {
            // m_img came from m_instance, so both branches return the clone itself.
            if(m_img != null)
                return m_img.gameObject;
            return m_instance;
        }
    }
    public Transform transform
    {
        get { 
            // This is the wrapper parent, not the clone; SetScale changes the clone's own scale
            // instead.
            return (m_obj==null) ? null: m_obj.transform; 
        }
    }
}
