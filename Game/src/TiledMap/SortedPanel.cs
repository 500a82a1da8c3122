using UnityEngine;

namespace TiledMap
{
    /// <summary>
    /// The map panel that MapGlobal hands to MapObjectSort; the sorted objects draw in the child order
    /// that MapObjectSort gives them.
    /// </summary>
    [AddComponentMenu("Game/Map/SortedPanel")]
    public class SortedPanel : MonoBehaviour
    {
    }
}
