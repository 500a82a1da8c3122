using UnityEngine;

namespace TiledMap
{
    /// <summary>
    /// A fixed layer of a UnitGroup (ground, walls); its depth is set in the editor.
    /// </summary>
    [AddComponentMenu("Game/Map/StaticLayer")]
    public class StaticLayer : MonoBehaviour
    {
        public int depth;

        public int GetDepth()
        {
            return depth;
        }
    }
}
