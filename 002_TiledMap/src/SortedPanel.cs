using UnityEngine;

namespace TiledMap
{
    /// <summary>
    /// The map panel that draws the objects MapObjectSort keeps in depth order.
    /// </summary>
    [AddComponentMenu("Game/Map/SortedPanel")]
    public class SortedPanel : MonoBehaviour
    {
    }
}
