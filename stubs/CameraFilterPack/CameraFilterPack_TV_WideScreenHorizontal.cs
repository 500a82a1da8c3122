// Stand-in for Camera Filter Pack's horizontal wide-screen bars: keeps its settings; nothing is drawn.
using UnityEngine;

public class CameraFilterPack_TV_WideScreenHorizontal : MonoBehaviour
{
    public float Size;
}
