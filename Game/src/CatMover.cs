using System.Collections.Generic;
using UnityEngine;

// Cat mover. Move by auto routine.
[AddComponentMenu("Game/CatMover")]
public class CatMover : RoleMover
{
    // The MainRole we need to avoid collision.
    private MainRoleController mainRole;
    /// <summary>
    /// Found lazily in Update, since the main role may spawn after the cat.
    /// </summary>
    private RoleMover mainRoleMover;
    // Main role collision pos. CatMover will try to avoid.
    public Position[] otherDirtyPos = new Position[3];
    /// <summary>
    /// Both arrays hold the role's current tile and the next two route tiles; collision means any
    /// overlap between them.
    /// </summary>
    public Position[] dirtyPos = new Position[3];
    // route conflict, need rerouting.
    private bool needRerouting = false;
    // Wait for try rerouting, because it will hovering when try rerouting immediately.
    private bool waitRerouting = false;
    // For restore.
    System.Action moveEndCallbackRerouting;
    //Wait time, avoid hovering.
    private float waitTime;

    CatController m_role;

    void Start()
    {
        base.Start();
        m_role = (CatController)role;
        RefreshDirtyPos();
    }
    void Update()
    {
        // Dirty positions are refreshed every frame before CheckCollision, so the check compares
        // this frame's routes.
        base.Update();

        if (mainRole == null)
        {
            GetOtherMover();
        }
        RefreshDirtyPos();

        if (m_isMoving)
        {
            CheckCollision();
        }

        // Rerouting waits until the cat has stopped and its animator is back in idle, so the new
        // walk does not cut the idle transition.
        if (!m_isMoving && needRerouting)
        {
            // wait idle for restart move.
            if (m_role.IsIdle())
            {
                RestartMove();
                needRerouting = false;
            }
        }

        // A failed route is retried every 2 seconds instead of each frame, which would make the
        // cat hover in place.
        if (waitRerouting)
        {
            waitTime += Time.deltaTime;
            if(waitTime > 2)
            {
                waitTime = 0;
                // try restart at-starting place.
                if (RestartMove())
                {
                    waitRerouting = false;
                }
            }
        }
    }

    private bool RestartMove()
    {
        // Restores the callback saved by CheckCollision so the original move end still fires once.
        moveEndCallback = moveEndCallbackRerouting;
        moveEndCallbackRerouting = null;
        // current pos is route over.
        Position curPos = Util.VectorToPosition(m_role.pos);
        // use target pos.
        Position targetPos = Util.VectorToPosition(target);
        // Already at the target: finish the move without routing, so an empty route cannot send
        // the cat to wait forever.
        if(curPos == targetPos)
        {
            if(moveEndCallback != null)
            {
                moveEndCallback();
            }
            moveEndCallback = null;
            return true;
        }

        MapRouting routing = new MapRouting();
        List<Position> result = routing.Routing(MapGlobal.MainMap, GetRouting(), curPos, targetPos);
        SingletonClass<RoleLog>.Singleton.AddLog(m_role.gameObject.name, string.Format("cat routing({0},{1}),({2},{3}) count = {4}", curPos.x, curPos.y, targetPos.x, targetPos.y, result.Count));
        // No path, usually because the main role's route blocks it; the timer in Update retries.
        if(result.Count == 0)
        {
            // Kept for the retry, which restores it again.
            moveEndCallbackRerouting = moveEndCallback;
            waitRerouting = true;
            waitTime = 0;
            return false;
        }

        // absolute to relative.
        this.routing = new List<Position>();
        for (int i = 0; i < result.Count; ++i)
        {
            // Routing works in array indices; the mover stores positions relative to the map
            // centre, e.g. index 12 with centerX 10 gives 2.
            this.routing.Add(new Position(result[i].x - MapGlobal.MainMap.centerX, result[i].y - MapGlobal.MainMap.centerY));
        }

        directTarget = new Vector2(this.routing[0].x, this.routing[0].y);
        routingIndex = 0;
        _StartDirectMove();
        m_role.ChangeAnimState(ECatAnimation.walk);
        return true;
    }

    private void GetOtherMover()
    {
        mainRole = MapGlobal.MainRole;
        if(mainRole != null)
        {
            mainRoleMover = mainRole.gameObject.GetComponent<RoleMover>();
        }
    }
    // Convert mover's routing to absolute, for avoid rerouting CPU consuming.
    private void RefreshDirtyPos()
    {
        // Update CatMover dirty pos.
        if (routing.Count > 0)
        {
            RefreshDirtyPos(m_role, this, dirtyPos);
        }
        else
        {
            for (int i = 0; i < dirtyPos.Length; ++i)
            {
                // An empty route is filled with far-off distinct values (10000+i) that cannot
                // match a tile or the 5000+i values of the main role.
                dirtyPos[i] = new Position(10000 + i, 0);
            }
        }

        // If has mainRole, update mainRole dirty pos.
        if (mainRole != null)
        {
            if (mainRoleMover.routing.Count > 0)
            {
                RefreshDirtyPos(mainRole, mainRoleMover, otherDirtyPos);
            }
            else
            {
                for (int i = 0; i < otherDirtyPos.Length; ++i)
                {
                    otherDirtyPos[i] = new Position(5000 + i, 0);
                }
            }
        }
    }

    private void RefreshDirtyPos(RoleController role, RoleMover mover, Position[] dirtyPos)
    {
        // An index past the end, after arriving, repeats the last tile.
        if (mover.routingIndex < mover.routing.Count)
        {
            dirtyPos[0] = mover.routing[mover.routingIndex];
        }
        else
        {
            dirtyPos[0] = mover.routing[mover.routing.Count - 1];
        }

        int i = 1;
        // Routes shorter than the array pad the rest with the last known tile, so every slot holds
        // a real position.
        for (; i < dirtyPos.Length && i + mover.routingIndex < mover.routing.Count; ++i)
        {
            dirtyPos[i] = mover.routing[i + mover.routingIndex];
        }

        for (; i < dirtyPos.Length; ++i)
        {
            dirtyPos[i] = dirtyPos[i - 1];
        }

    }

    // we need do route calculatation after current building node for avoid main role's collision.
    private void CheckCollision()
    {
        if(mainRole == null)
        {
            return;
        }

        bool hasCollision = false;
        // check two cat and main role collision
        for (int i = 0; i < dirtyPos.Length; ++i)
        {
            for (int j = 0; j < otherDirtyPos.Length; ++j)
            {
                if (dirtyPos[i] == otherDirtyPos[j])
                {
                    hasCollision = true;
                    break;
                }
            }
            if (hasCollision)
            {
                break;
            }
        }

        // The route is cut to its first two tiles so the cat stops at the next node and reroutes
        // from there.
        if (hasCollision && routing.Count >= 2)
        {
            // cat can only run at current building, because it will stop at the nearest idle point.
            List<Position> newRouting = new List<Position>();
            newRouting.Add(routing[0]);
            newRouting.Add(routing[1]);
            routing = newRouting;

            // Change end idle for rerouting.
            needRerouting = true;
            // A new delegate is compared by target and method, so RoleToIdle is not saved as the
            // callback to restore, which would lose the original.
            if (moveEndCallback != new System.Action(RoleToIdle))
            {
                moveEndCallbackRerouting = moveEndCallback;
                moveEndCallback = new System.Action(RoleToIdle);
            }
        }
    }

    // force to idle, avoid idle state broke(Different from god mode cat).
    private void RoleToIdle()
    {
        m_role.ChangeAnimState(ECatAnimation.idle);
    }

    // The map would change when realtime rendered. such as Main role move.
    // For make sure final route will not collision with other object, we need mark them.
    protected override bool[,] GetRouting()
    {
        // A copy is taken so the marks below do not change the shared map grid.
        bool[,] routing = MapGlobal.MainMap.routing;
        int xLength = routing.GetLength(0);
        int yLength = routing.GetLength(1);
        bool[,] result = new bool[xLength, yLength];
        for (int x = 0; x < xLength; ++x)
        {
            for (int y = 0; y < yLength; ++y)
            {
                result[x,y] = routing[x, y];
            }
        }

        int offsetX = MapGlobal.MainMap.centerX;
        int offsetY = MapGlobal.MainMap.centerY;

        // Mark obstacles those avoid with MainRole.
        for (int i = mainRoleMover.routingIndex; i < mainRoleMover.routing.Count; ++i)
        {
            Position pos = mainRoleMover.routing[i];
            result[pos.x + offsetX, pos.y + offsetY] = false;
        }

        // Target must can be routed.
        Position targetPos = Util.VectorToPosition(target);
        // The target and current tiles are reopened last, since routing needs both ends walkable
        // even when the main role passes through them.
        result[targetPos.x + offsetX, targetPos.y + offsetY] = true;

        // current must can be routed.
        Position curPos = Util.VectorToPosition(m_role.pos);
        result[curPos.x + offsetX, curPos.y + offsetY] = true;

        return result;
    }

}
