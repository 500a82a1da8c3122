// Stand-in for NGUI's UICamera: the camera that handles UI input; clicks themselves come from the player.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    static Camera s_camera;

    // Never null: made on first read, on an inactive object so it stays out of the shown hierarchy.
    public static Camera currentCamera
    {
        get
        {
            if (s_camera == null)
            {
                var go = new GameObject("UICamera");
                go.SetActive(false);
                s_camera = go.AddComponent<Camera>();
            }
            return s_camera;
        }
    }
}
