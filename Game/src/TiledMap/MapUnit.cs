using UnityEngine;

namespace TiledMap
{
    /// <summary>
    /// A movable object of a UnitGroup, depth-sorted with the other map objects.
    /// </summary>
    [AddComponentMenu("Game/Map/MapUnit")]
    public class MapUnit : MonoBehaviour
    {
        public void SetDepth(int depth)
        {
            SingletonClass<MapObjectSort>.Singleton.AddObject(transform, depth);
        }

        void OnDestroy()
        {
            SingletonClass<MapObjectSort>.Singleton.RemoveObject(gameObject);
        }
    }
}
