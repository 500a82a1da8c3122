/*
 * Keeps a map role's grid pos and its transform in step, in the direction chosen by adjustPosType,
 * and refreshes the role's depth whenever either changes. Awake attaches the mover, Start does the
 * first placement and then calls InitImpl, and each Update syncs the position before calling
 * UpdateImpl. With ByTransform or ByPosition, the conversion goes through MapGlobal.MainMap, so
 * the map must be set up before the role's first Start or Update.
 */
using UnityEngine;
using TiledMap;

[AddComponentMenu("Game/RoleController")]
public class RoleController : MonoBehaviour
{
    public enum AdjustType
    {
        None,
        ByTransform,
        ByPosition,
    }

	/// <summary>
	/// Passed with the transform to MapUtil.GetDepthByTransform on every depth refresh.
	/// </summary>
	public int depthOffset = 0;
    public Vector2 pos = new Vector2();
    public AdjustType adjustPosType = AdjustType.ByPosition;
    
    private Vector2 m_lastPos = new Vector2();
    private Vector3 m_lastLocalPos = new Vector3();
    
    [System.NonSerialized]
    public Animator m_animator;
    protected RoleMover m_roleMover;
    [System.NonSerialized]
    public Position lookAt;
    
    [System.NonSerialized]
    [HideInInspector]
    public Transform dialogTrans;
    public int CurrentAnimation { get; protected set; }
    public DynamicUnit dynamicUnit;
    
    protected virtual void InitImpl()
    {
    }

    protected virtual void UpdateImpl()
    {
    }


    protected virtual void Awake()
    {
        // Runs in Awake, so m_roleMover exists before any Start uses it.
        AddRoleMover();
    }

    /// <summary>
    /// -1 keeps m_lastPos from matching pos, so the first ByPosition update always places the
    /// transform.
    /// </summary>
    void Start()
    {
        m_lastPos.x = -1;
        m_lastPos.y = -1;

        // Sets depth even when adjustPosType is None, where the position sync does nothing.
        UpdateDepth();
        UpdateRolePosition();

        InitImpl();
    }

    protected void Update()
    {
        // The sync comes first, so UpdateImpl in subclasses sees this frame's pos.
        UpdateRolePosition();
        UpdateImpl();
    }

    /// <summary>
    /// ByTransform derives the grid pos from the moved transform. ByPosition places the transform
    /// from pos. Both run only when the value changed, and None does neither.
    /// </summary>
    private void UpdateRolePosition()
    {
        switch (adjustPosType)
        {
            case AdjustType.ByTransform:
                if (transform.localPosition != m_lastLocalPos)
                {
                    m_lastLocalPos = transform.localPosition;
                    UpdatePosition();
                }
                break;
            case AdjustType.ByPosition:
			if (pos != m_lastPos)
                {
                    m_lastPos = pos;
                    UpdateTransform();
                }
                break;
        }
    }

    public void UpdateTransform()
    {
        transform.localPosition = MapGlobal.MainMap.GetGridTransformPos(pos);
        UpdateDepth();
    }

    public void UpdatePosition()
    {
		pos = MapGlobal.MainMap.GetGridPos(transform);
        UpdateDepth();
    }

	public virtual void UpdateDepth()
	{
		// dynamicUnit must be assigned, since this runs from Start and after every position
		// change.
		dynamicUnit.SetDepth(MapUtil.GetDepthByTransform(transform, depthOffset));
	}


    /// <summary>
    /// Reduces the direction to per-axis signs, for example (0.3, -2) becomes (1, -1).
    /// </summary>
    public virtual void LookAt(Vector2 lookDir)
    {
        int x = 0;
        int y = 0;
        if (lookDir.x > 0)
        {
            x = 1;
        }
        if (lookDir.x < 0)
        {
            x = -1;
        }
        if (lookDir.y > 0)
        {
            y = 1;
        }
        if (lookDir.y < 0)
        {
            y = -1;
        }
        lookAt = new Position(x, y);
    }
    
    protected PlayMakerFSM LoadFsm(string path)
    {
        GameObject fsmPrefab = Resources.Load<GameObject>(path);
        GameObject fsm = UnityEngine.Object.Instantiate(fsmPrefab);
        // Keeps the prefab's name instead of the one Unity gives the instance, so the child can be
        // found by the prefab's name.
        fsm.name = fsmPrefab.name;
        fsm.transform.parent = transform;
        return fsm.GetComponent<PlayMakerFSM>();
    }


    
    /// <summary>
    /// Records the state even without an animator, so CurrentAnimation stays accurate.
    /// </summary>
    public virtual void ChangeAnimState(int anim)
    {
        CurrentAnimation = anim;
        if (m_animator != null)
        {
            m_animator.SetInteger("state", anim);
        }
    }

    public virtual GameObject GetRenderTarget()
    {
        // The base role has no render target; RoleController2D returns its own GameObject.
        return null;
    }

	public virtual int CommonToSpecifyAnimationValue( ERoleAnimCommon v )
	{
		// By default the common enum value is used as the animator state unchanged; subclasses can
		// override this to map it to their own states.
		return (int)v;
	}

    public virtual bool TestRouting()
    {
        return false;
    }

	protected virtual void AddRoleMover()
	{
		m_roleMover = gameObject.AddComponent<RoleMover>();
	}
}

public class RoleController2D : RoleController
{
    public override GameObject GetRenderTarget()
    {
        return this.gameObject;
    }
}
