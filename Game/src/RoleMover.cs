/*
 * Moves a RoleController's 2D position toward target at a constant speed, either in a straight
 * line or along a grid path from MapRouting. Setting signalStartMove makes the next Update call
 * StartMove, which builds the route and starts the first straight segment. Each Update then
 * advances pos until that segment's time runs out, snaps to its end and starts the next segment.
 * When the last segment ends, moveEndCallback fires once and is cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Game/RoleMover")]
public class RoleMover : MonoBehaviour
{
	/// <summary>
	/// Units per second. It must be nonzero, because a segment's duration divides its distance by
	/// it.
	/// </summary>
	public float SPEED = 1.0f;
	public Vector2 target = new Vector2();
	public List<Position> routing = new List<Position>();
    public Vector2 directTarget = new Vector2();

    public bool isRouting = false;
    /// <summary>
    /// Consumed on the next Update, because _StartDirectMove clears it.
    /// </summary>
    public bool signalStartMove = false;

    public System.Action moveEndCallback = null;

    protected bool m_isMoving = false;

    protected Vector2 m_movingSpeed;

    private float m_moveTotalTime;

    private float m_moveTime;

    protected RoleController role = null;

    public int routingIndex = 0;

	protected void Start () {
        role = GetComponent<RoleController>();
	}

	protected void Update () {
        if (signalStartMove)
        {
            StartMove();
        }
        if (m_isMoving)
        {
            role.pos += m_movingSpeed * Time.deltaTime;

            m_moveTime += Time.deltaTime;
            // A segment ends by elapsed time rather than by distance, then snaps to directTarget
            // so the last frame's overshoot is dropped.
            if (m_moveTime > m_moveTotalTime)
            {
                role.pos = directTarget;
                if (routingIndex + 1 < routing.Count)
                {
                    routingIndex ++;
                    directTarget = new Vector2(routing[routingIndex].x, routing[routingIndex].y);
                    _StartDirectMove();
                }
                else
                {
                    m_isMoving = false;

                    if (moveEndCallback != null)
                    {
						SingletonClass<RoleLog>.Singleton.AddLog(role.gameObject.name, "routing finished");
                        moveEndCallback();
                        moveEndCallback = null;
                    }
                }
            }
        }
    }

    private void StartMove()
    {
        if (isRouting)
        {
            // Positions are truncated to whole cells; role.pos and target are both
            // centre-relative.
            Position start = new Position((int)role.pos.x, (int)role.pos.y);
            Position end = new Position((int)target.x, (int)target.y);
            MapRouting router = new MapRouting();
            List<Position> path = router.Routing(MapGlobal.MainMap, GetRouting(), start, end);

            SingletonClass<RoleLog>.Singleton.AddLog(role.gameObject.name, string.Format("role routing({0},{1}),({2},{3}) count = {4}", start.x, start.y, end.x, end.y, path.Count));

            routing = new List<Position>();
            for(int i = 0; i < path.Count; i ++)
            {
                // The path comes back in grid indices and is moved to centre-relative coordinates,
                // the same ones role.pos uses.
                routing.Add(new Position(path[i].x - MapGlobal.MainMap.centerX, path[i].y - MapGlobal.MainMap.centerY));
            }
            // An empty path ends the request at once: the callback fires and the role does not
            // move.
            if (routing.Count == 0)
            {
                // 如果寻到路线长度为0
                if (moveEndCallback != null)
                {
					SingletonClass<RoleLog>.Singleton.AddLog(role.gameObject.name, "routing finished");
                    moveEndCallback();
                    moveEndCallback = null;
                }
                signalStartMove = false;
                return;
            }
            directTarget = new Vector2(routing[0].x, routing[0].y);
            routingIndex = 0;
            _StartDirectMove();
        }
        else
        {
		    directTarget = target;
            // A route still being walked ends here.
            routing.Clear();
            // With routing empty, Update finds no next index and stops after this single segment.
            _StartDirectMove();
        }
    }

     protected void _StartDirectMove()
    {
        signalStartMove = false;
        m_isMoving = true;
        m_moveTime = 0;
        Vector2 offset = directTarget - role.pos;
        m_movingSpeed = offset.normalized * SPEED;
        // For example, an offset of (3,4) at SPEED 1 moves at (0.6,0.8) per second for 5 seconds.
        // A zero offset gives zero time, so the next Update ends the segment.
        m_moveTotalTime = offset.magnitude / SPEED;
        role.LookAt(offset);
    }

    public bool IsMoving()
    {
        return m_isMoving;
    }

    /// <summary>
    /// Halts where the role stands and drops the callback, so it never fires.
    /// </summary>
    public void StopFast()
    {
        routing.Clear();
        m_isMoving = false;
        signalStartMove = false;
        isRouting = false;
        moveEndCallback = null;
		SingletonClass<RoleLog>.Singleton.AddLog(role.gameObject.name, "role stop fast");
    }

    public void Stop()
    {
        // Trims the route after the current segment, so the role finishes that segment, stops, and
        // still fires the callback.
        for(int i = routing.Count - 1; i > routingIndex; i --)
        {
            routing.RemoveAt(i);
        }
    }

    /// <summary>
    /// Supplies the walkability grid passed to the router; subclasses can return a different one.
    /// </summary>
    protected virtual bool[,] GetRouting()
    {
        return MapGlobal.MainMap.routing;
    }
}
