// Stand-in for Camera Filter Pack's shock wave distortion: keeps its settings; nothing is drawn.
using UnityEngine;

public class CameraFilterPack_Distortion_ShockWave : MonoBehaviour
{
    public float PosX;
    public float PosY;
    public float TimeX;
}
