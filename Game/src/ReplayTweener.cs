using UnityEngine;

/// <summary>
/// Restarts every tweener of a moving object each time the component is enabled, so a reused copy
/// plays its moves from the start.
/// </summary>
public class ReplayTweener : MonoBehaviour
{
    void OnEnable()
    {
        foreach (UITweener tweener in GetComponentsInChildren<UITweener>(true))
        {
            tweener.ResetToBeginning();
            tweener.PlayForward();
        }
    }
}
