// Stand-in for the castle variant of Camera Filter Pack's shock wave: keeps its settings; nothing is drawn.
using UnityEngine;

public class CameraFilterPack_Castle_ShockWave : MonoBehaviour
{
    public float PosX;
    public float PosY;
    public float TimeX;
    public float Speed;
    public float param1;
    public float param2;
}
