/*
 * At Start, edits the main map's shared walkability grid. Listed cells are first set unwalkable
 * and then walkable, so the enable list wins where the two overlap.
 */
using UnityEngine;

[AddComponentMenu("Game/Map/RoutingChange")]
public class RoutingChange : MonoBehaviour
{
    public Vector2[] disableRouting;
    public Vector2[] enableRouting;

    private void Start()
    {
        bool[,] routing = MapGlobal.MainMap.routing;
        int cX = MapGlobal.MainMap.centerX;
        int cY = MapGlobal.MainMap.centerY;

        if (disableRouting != null)
        {
            for(int i = 0; i < disableRouting.Length; i ++)
            {
                // Centre-relative cells are shifted into array indices; for example, (2,-1) with
                // centre (10,10) becomes [12,9].
                routing[(int)disableRouting[i].x + cX, (int)disableRouting[i].y + cY] = false;
            }
        }
        if (enableRouting != null)
        {
            for (int i = 0; i < enableRouting.Length; i++)
            {
                routing[(int)enableRouting[i].x + cX, (int)enableRouting[i].y + cY] = true;
            }
        }
    }
}
