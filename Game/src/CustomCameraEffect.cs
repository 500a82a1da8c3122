using UnityEngine;

/// <summary>
/// One running camera effect: the image-effect component and the times its opening and closing
/// ramps started.
/// </summary>
public class CustomCameraEffect
{
    public Behaviour effect;
    public float startTime;
    public float endStateStartTime;
}
