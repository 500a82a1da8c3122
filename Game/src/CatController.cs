/*
 * Drives the cat's 3D role. It picks a start cell, loads an idle PlayMaker FSM and points that
 * FSM's "Cat" variable at this object. It turns animation requests into the body animator's
 * "state" and "animation" integers, plus a "dir" integer on the jump animator taken from this
 * object. The FSM's patrol value follows the current chapter: it is set on load and again whenever
 * RefreshPatrolParam is called. A render target in the static preload field is used by the next
 * cat that initialises.
 */
using UnityEngine;

// Cat controller, update/show cat animation.
[AddComponentMenu("Game/CatController")]
public class CatController : RoleController3D
{
    /// <summary>
    /// Used at most once, because InitRenderTarget takes it and sets it back to null, so later cats
    /// load their own target.
    /// </summary>
    static public GameObject preloadRenderTarget;

    private Animator m_jumpAnimator;

    protected override void InitImpl()
    {
        m_jumpAnimator = GetComponent<Animator>();
        renderTargetParent = transform.FindChild("JumpTrans");
        UpdateDepth();
    }

    public void RandPos()
    {
        // Random.Range with ints excludes the upper bound, so with 3 chapters available the index
        // is 0, 1 or 2 into CatInitPosition.
        int index = UnityEngine.Random.Range(0, SingletonClass<CastleMissionManager>.Singleton.GetCurChapterAvailable());
        pos = CustomConfig.CatInitPosition[index];
    }

    protected override void LoadIdlePrefab()
    {
        if (idlePrefab == null)
        {
            idlePrefab = Resources.Load("Map/FSM/FSMCatIdle") as GameObject;
        }
    }

    protected override void LoadIdleFsm()
    {
        LoadIdlePrefab();
        // The FSM is parented to the cat so it moves and is destroyed with it.
        GameObject fsmObject = Instantiate(idlePrefab);
        fsmObject.transform.parent = transform;
        idleFsm = fsmObject.GetComponent<PlayMakerFSM>();

        HutongGames.PlayMaker.FsmGameObject catVariable = idleFsm.FsmVariables.FindFsmGameObject("Cat");
        catVariable.Value = gameObject;
        RefreshPatrolParam();
    }

    public override void ChangeAnimState(int anim)
    {
        CurrentAnimation = anim;
        ChangeAnimState((ECatAnimation)anim);
    }

    public void ChangeAnimState(ECatAnimation anim)
    {
        if (anim == ECatAnimation.idle)
        {
            m_animator.SetInteger("state", 0);
        }
        if (anim == ECatAnimation.sit)
        {
            m_animator.SetInteger("state", 1);
        }
        if (anim == ECatAnimation.lie_stomach)
        {
            m_animator.SetInteger("state", 2);
        }
        if (anim == ECatAnimation.lie)
        {
            m_animator.SetInteger("state", 3);
        }
        m_animator.SetInteger("animation", (int)anim);

        // update jump animator, jump must from right side
        if (anim == ECatAnimation.jump)
        {
            // lookAt picks the jump "dir": (0,-1) gives 1, (0,1) gives 2, (1,0) gives 3 and (-1,0)
            // gives 4; any other facing leaves dir as it was.
            int x = lookAt.x;
            int y = lookAt.y;
            if(x == 0&&y == -1)
            {
                m_jumpAnimator.SetInteger("dir", 1);
            }
            if (x == 0 && y == 1)
            {
                m_jumpAnimator.SetInteger("dir", 2);
            }
            if (x == 1 && y == 0)
            {
                m_jumpAnimator.SetInteger("dir", 3);
            }
            if (x == -1 && y == 0)
            {
                m_jumpAnimator.SetInteger("dir", 4);
            }

        }
        // others is 0
        else
        {
            m_jumpAnimator.SetInteger("dir", 0);
        }
    }

    public override int CommonToSpecifyAnimationValue(ERoleAnimCommon v)
    {
        // Only walk is remapped; every other common value is passed through as the same integer.
        if (v == ERoleAnimCommon.walk)
        {
            return (int)ECatAnimation.walk;
        }
        else
        {
            return (int)v;
        }
    }

    public void RefreshPatrolParam()
    {
        if (idleFsm == null)
        {
            return;
        }
        var patrolParamRef = idleFsm.FsmVariables.FindFsmInt("PatrolParam");
        // Chapter 2 gets patrol value 2, and every other chapter gets 1.
        if (SingletonClass<CastleMissionManager>.Singleton.CurrentChapter == 2)
        {
            patrolParamRef.Value = 2;
        }
        else
        {
            patrolParamRef.Value = 1;
        }
    }

    public void SetIdleFast()
    {
        DestroyAllItems();
        m_animator.SetInteger("state", 0);
        m_animator.SetInteger("animation", 0);
        // A zero-length cross-fade jumps straight to idle without blending.
        m_animator.CrossFade("idle", 0);
        if (m_roleMover.IsMoving())
        {
            m_roleMover.StopFast();
        }
    }

    protected override void AddRoleMover()
    {
        m_roleMover = gameObject.AddComponent<CatMover>();
    }

    public bool IsIdle()
    {
        return m_animator.GetCurrentAnimatorStateInfo(0).IsName("idle");
    }

    protected override void InitRenderTarget()
    {
        GameObject renderTarget = null;
        // Use preload rendertarget when has.
        if (preloadRenderTarget != null)
        {
            renderTarget = preloadRenderTarget;
            preloadRenderTarget = null;
        }
        else
        {
            renderTarget = prefabRef.LoadAtRenderTarget();
        }
        _InitRenderTarget(renderTarget);
    }
}
