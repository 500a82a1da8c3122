// Stand-in for NGUI's UIPanel: keeps its alpha and update flag.
public class UIPanel : UIRect
{
    public bool disableUpdate;

    float m_alpha = 1f;

    public override float alpha
    {
        get { return m_alpha; }
        set { m_alpha = value; }
    }
}
