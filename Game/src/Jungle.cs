using UnityEngine;

/// <summary>
/// A map obstacle: hidden until shown, gone once cleared. Registers itself with JungleManager, which keeps the state.
/// </summary>
[AddComponentMenu("Game/Map/Jungle")]
public class Jungle : MonoBehaviour
{
    public int id;

    /// <summary>
    /// The visible part; the component stays active so the obstacle can register while hidden.
    /// </summary>
    public GameObject view;

    void Start()
    {
        JungleManager.Singleton.AddJungleComponent(id, this);
        view.SetActive(JungleManager.Singleton.IsShow(id));
    }

    void OnDestroy()
    {
        JungleManager.Singleton.NotifyDestroyComponent(id);
    }

    public void Clear()
    {
        view.SetActive(false);
    }

    public void Show()
    {
        view.SetActive(true);
    }
}
