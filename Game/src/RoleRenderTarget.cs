/*
 * Turns off the shadow camera at Awake when low performance mode is on.
 */
using UnityEngine;
public class RoleRenderTarget : MonoBehaviour
{
    public Camera shadowCamera;

    private void Awake()
    {
        if (CastleEnviroment.Instance.LowPerformance)
        {
            shadowCamera.gameObject.SetActive(false);
        }
    }
}
