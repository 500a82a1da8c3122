/*
 * A mutable integer coordinate that can be packed into one int, compared by its two fields, added
 * to another position, and marked as holding no position.
 */
using UnityEngine;
using Newtonsoft.Json;

public struct Position
{
    public int x;
    public int y;

    public Position(int xPos, int yPos)
    {
        x = xPos;
        y = yPos;
    }

    public void Set(int xPos, int yPos)
    {
        x = xPos;
        y = yPos;
    }

    /// <summary>
    /// Packs as y * 100 + x, so (7,12) gives 1207. FromInt and CreatePosition only recover x when 0
    /// &lt;= x &lt; 100 and y &gt;= 0.
    /// </summary>
    public int ToInt()
    {
        return y * 100 + x;
    }
    public void FromInt(int val)
    {
        x = val % 100;
        y = val / 100;
    }

    public static int ToInt(int xPos, int yPos)
    {
        return yPos * 100 + xPos;

    }

    public static Position CreatePosition(int val)
    {
        // Decodes the ToInt packing: 1207 gives (7,12).
        return new Position(val % 100, val / 100);
    }

    public static Position CreatePosition(int x, int y)
    {
        return new Position(x, y);
    }

    public override bool Equals(object obj)
    {
        if (obj != null && GetType() == obj.GetType())
        {
            // Only a boxed Position reaches this cast, and then both fields must match.
            Position p = (Position)obj;
            if (x == p.x && y == p.y)
            {
                return true;
            }
        }
        return false;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Sentinel for "no position". IsAvailable and MakeItUnAvailable look only at x.
    /// </summary>
    [JsonIgnore]
    public static Position UnAvailablePos = new Position(-999999, -999999);

    public bool IsAvailable()
    {
        // Any x above -99999 passes, so -5 still counts as available even though CheckPosAvailable
        // rejects it.
        return x > -99999;
    }

    public void MakeItUnAvailable()
    {
        // Only x is overwritten, so y keeps its value and the result equals UnAvailablePos only if
        // y was already -999999.
        x = -999999;
    }

    /// <summary>
    /// Squared distance: (0,0) to (3,4) gives 25.
    /// </summary>
    public static int GetSquaredDistance(Position p1, Position p2)
    {
        return (p1.x - p2.x) * (p1.x - p2.x) + (p1.y - p2.y) * (p1.y - p2.y);
    }

    public static bool operator ==(Position p1, Position p2)
    {
        return p1.x == p2.x && p1.y == p2.y;
    }

    public static bool operator !=(Position p1, Position p2)
    {
        return p1.x != p2.x || p1.y != p2.y;
    }

    public static Position operator +(Position p1, Position p2)
    {
        // Adds field by field with no bounds check, so an offset can step off the grid.
        return new Position(p1.x + p2.x, p1.y + p2.y);
    }
}
