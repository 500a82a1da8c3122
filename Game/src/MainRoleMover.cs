using UnityEngine;

// Main role mover. Normal basic mover.
// Add Cat avoid situation.
[AddComponentMenu("Game/MainRoleMover")]
public class MainRoleMover : RoleMover
{
    // If cat idle, routing the cat.
    protected override bool[,] GetRouting()
    {
        // cat is not idle, use normal routing.
        if (MapGlobal.Cat == null || !MapGlobal.Cat.IsIdle())
        {
            return base.GetRouting();
        }

        // cat is idle, make main role not collision with stand state cat.
        bool[,] routing = MapGlobal.MainMap.routing;
        int xLength = routing.GetLength(0);
        int yLength = routing.GetLength(1);
        bool[,] result = new bool[xLength, yLength];
        for (int x = 0; x < xLength; ++x)
        {
            for (int y = 0; y < yLength; ++y)
            {
                result[x, y] = routing[x, y];
            }
        }
        int offsetX = MapGlobal.MainMap.centerX;
        int offsetY = MapGlobal.MainMap.centerY;

        Position catPos = Util.VectorToPosition(MapGlobal.Cat.pos);
        Position targetPos = Util.VectorToPosition(target);
        Position curPos = Util.VectorToPosition(role.pos);
        if (catPos != targetPos && catPos != curPos)
        {
            result[catPos.x + offsetX, catPos.y + offsetY] = false;
        }
        return result;
    }
}
