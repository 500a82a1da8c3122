using UnityEngine;

namespace TiledMap
{
    /// <summary>
    /// The map's walkable grid. Map coordinates are centred: grid index = coordinate + centerX/centerY.
    /// </summary>
    [AddComponentMenu("Game/Map/Map")]
    public class Map : MonoBehaviour
    {
        public int width = 80;
        public int height = 80;
        public int centerX = 40;
        public int centerY = 40;
        public float cellSize = 1f;

        /// <summary>
        /// Indexed by grid index; every cell is walkable until RoutingChange edits it.
        /// </summary>
        public bool[,] routing;

        void Awake()
        {
            routing = new bool[width, height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    routing[x, y] = true;
                }
            }
        }

        /// <summary>
        /// Takes grid indexes.
        /// </summary>
        public bool PositionInMap(int x, int y)
        {
            return x >= 0 && y >= 0 && x < routing.GetLength(0) && y < routing.GetLength(1);
        }

        /// <summary>
        /// Takes map coordinates.
        /// </summary>
        public bool IsInRouting(int x, int y)
        {
            return PositionInMap(x + centerX, y + centerY) && routing[x + centerX, y + centerY];
        }

        /// <summary>
        /// Local position, in the map's frame, of a map coordinate.
        /// </summary>
        public Vector3 GetGridTransformPos(Vector2 pos)
        {
            return new Vector3(pos.x * cellSize, pos.y * cellSize, 0);
        }

        /// <summary>
        /// Map coordinate of a transform placed in the map's frame; the inverse of GetGridTransformPos.
        /// </summary>
        public Vector2 GetGridPos(Transform trans)
        {
            return new Vector2(trans.localPosition.x / cellSize, trans.localPosition.y / cellSize);
        }
    }
}
