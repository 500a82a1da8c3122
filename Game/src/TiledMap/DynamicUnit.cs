using UnityEngine;

namespace TiledMap
{
    /// <summary>
    /// The drawn part of a map character; its depth follows the character's map position.
    /// </summary>
    [AddComponentMenu("Game/Map/DynamicUnit")]
    public class DynamicUnit : MonoBehaviour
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
