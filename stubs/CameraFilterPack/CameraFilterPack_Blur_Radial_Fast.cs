// Stand-in for Camera Filter Pack's fast radial blur: keeps its settings; nothing is drawn.
using UnityEngine;

public class CameraFilterPack_Blur_Radial_Fast : MonoBehaviour
{
    public float Intensity;
    public float MovX;
    public float MovY;
}
