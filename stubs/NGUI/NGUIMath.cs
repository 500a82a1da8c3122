// Stand-in for NGUI's NGUIMath: the helpers the game calls.
using UnityEngine;

public static class NGUIMath
{
    // 0xRRGGBBAA to a Color.
    public static Color HexToColor(uint val)
    {
        return new Color(((val >> 24) & 0xFF) / 255f, ((val >> 16) & 0xFF) / 255f, ((val >> 8) & 0xFF) / 255f, (val & 0xFF) / 255f);
    }
}
