// Stand-in for Camera Filter Pack's earthquake filter: keeps its settings; nothing is drawn.
using UnityEngine;

public class CameraFilterPack_FX_EarthQuake : MonoBehaviour
{
    public float Speed;
    public float X;
    public float Y;
}
