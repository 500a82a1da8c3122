// Stand-in for NGUI's UIWidget: keeps size, depth, color and pivot; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public int width = 100;
    public int height = 100;
    public int depth;
    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    // Size comes from the art, which is not here: the size stays as set.
    public virtual void MakePixelPerfect()
    {
    }

    public void MarkAsChanged()
    {
    }
}
