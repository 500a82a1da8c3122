/*
 * Controls the main role. On init it marks the animator idle, loads an idle PlayMaker FSM whose
 * animator variable points at this role, and sets the FSM's patrol value from the chapter and
 * mission progress. Animation requests flip the idle and sit bools when switching between those
 * two, and otherwise fire a trigger named after the animation. While camera focus is on, or
 * requested once, each frame shifts the map terrain so the role sits at the origin of the
 * terrain's parent.
 */
using UnityEngine;

// The Main role.Inherit from RoleController3D, and update animation.
[AddComponentMenu("Game/MainRoleController")]
public class MainRoleController : RoleController3D
{
    public bool cameraFocus = false;

    [HideInInspector]
    public bool cameraFocusOnce = false;

    protected override void InitImpl()
    {
        m_animator.SetBool("idleState", true);
        LoadIdleFsm();
    }

    protected override void LoadIdleFsm()
    {
        GameObject fsmPrefab = Resources.Load("Map/FSM/FSMMainRoleIdle") as GameObject;
        GameObject fsmObject = Instantiate(fsmPrefab);
        fsmObject.transform.parent = transform;
        idleFsm = fsmObject.GetComponent<PlayMakerFSM>();

        HutongGames.PlayMaker.FsmGameObject gameObjectRef = idleFsm.FsmVariables.FindFsmGameObject("MainRoleAnimator");
        gameObjectRef.Value = m_animator.gameObject;
        RefreshPatrolParam();
    }

    protected override void UpdateImpl()
    {
        base.UpdateImpl();

        if (cameraFocus || cameraFocusOnce)
        {
            cameraFocusOnce = false;
            // The role position is scaled by the terrain's x scale: a role at (100, 40) with scale
            // 0.5 moves the terrain to (-50, -20).
            Vector3 pos = transform.localPosition * MapGlobal.MapTerrain.transform.localScale.x;
            MapGlobal.MapTerrain.localPosition = new Vector3(-(pos.x), -(pos.y));
        }
    }

    public void SetIdleFast()
    {
        DestroyAllItems();
        if(m_roleMover.IsMoving())
        {
            m_roleMover.StopFast();
        }

        HutongGames.PlayMaker.Actions.RoleDialog.SetDialogVisible(dialogTrans, false);
        m_animator.SetBool("sitState", false);
        m_animator.SetBool("idleState", true);
        // Both the Base and UperBody layers are forced to idle at once, so neither keeps playing
        // an earlier animation.
        m_animator.CrossFade("Base.idle", 0);
        m_animator.CrossFade("UperBody.idle", 0);
        m_animator.SetBool("AnimSignal", false);
    }

    public void StopIfMoving()
    {
        if(m_roleMover.IsMoving())
        {
            m_roleMover.Stop();
        }
    }

    public void RefreshPatrolParam()
    {
        if(idleFsm == null)
        {
            return;
        }
        var patrolParamRef = idleFsm.FsmVariables.FindFsmInt("PatrolParam");
        int chapter = SingletonClass<CastleMissionManager>.Singleton.CurrentChapter;

        // Be careful, the first chapter mission value.
        if (chapter == 1 && SingletonClass<CastleMissionManager>.Singleton.MajorProgress < CustomConfig.MainRoleInsideMission)
        {
            patrolParamRef.Value = 0;
        }
        else if(chapter == 1)
        {
            patrolParamRef.Value = 1;
        }
        else if (chapter == 2)
        {
            patrolParamRef.Value = 2;
        }
        else
        {
            patrolParamRef.Value = 3;
        }
    }

    public override void ChangeAnimState(int anim)
    {
        CurrentAnimation = anim;
        ChangeAnimState((EMainRoleAnimation)anim);
    }

    public void ChangeAnimState(EMainRoleAnimation anim)
    {
        if (m_animator.GetBool("sitState") && anim == EMainRoleAnimation.idle)
        {
            m_animator.SetBool("idleState", true);
            m_animator.SetBool("sitState", false);
        }
        else if (m_animator.GetBool("idleState") && anim == EMainRoleAnimation.sit)
        {
            m_animator.SetBool("idleState", false);
            m_animator.SetBool("sitState", true);
        }
        else
        {
            // The trigger name is the enum member's name, so the animator needs a trigger spelled
            // the same way.
            m_animator.SetTrigger(anim.ToString());
        }
    }

    public override int CommonToSpecifyAnimationValue(ERoleAnimCommon v)
    {
        if(v == ERoleAnimCommon.watch_grass)
        {
            return (int)EMainRoleAnimation.stop_watch_grass;
        }
        else
        {
            return (int)v;
        }
    }

    protected override void AddRoleMover()
    {
        m_roleMover = gameObject.AddComponent<MainRoleMover>();
    }

    public override bool TestRouting()
    {
        return false;
    }
}
