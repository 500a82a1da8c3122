/*
 * PlayMaker actions that set role and cat animation states through RoleController, with subclasses
 * only supplying the enum value via GetAnim. The timed base finishes through a PrivateTimer built
 * from waitTime and ticked in OnUpdate. The once bases finish when an Animator parameter changes:
 * RoleAnimationOnce waits for AnimSignal to turn false, and CatAnimationOnce waits for the
 * animation integer to leave its value. RoleDepthChange instead adjusts a RoleController3D's depth
 * and finishes immediately.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    public abstract class RoleAnimationBase : FsmStateActionFastFinish
    {
        [RequiredField]
        public FsmGameObject roleObject;

        protected abstract int GetAnim();

        [RequiredField]
        public FsmFloat waitTime = 1.5f;

        /// <summary>
        /// Created on entry and released in Reset; it stays null before entry, which OnUpdate
        /// checks.
        /// </summary>
        private PrivateTimer m_timer;
        
        public override void Reset()
        {
            base.Reset();
            // A timer left from an earlier entry is told to destroy and then cleared, so OnUpdate
            // stops ticking it.
            if (m_timer != null)
            {
                m_timer.NotifyDestroy();
                m_timer = null;
            }
        }

        public override void OnEnterImpl()
        {
            
            RoleController role = roleObject.Value.GetComponent<RoleController>();
            role.ChangeAnimState(GetAnim());

            // Finish is the timer's callback, and the timer only advances through OnUpdate below.
            m_timer = new PrivateTimer(waitTime.Value, Finish);
        }

        public override void OnUpdate()
        {
            if(m_timer!=null)
            {
                m_timer.Update();
            }
        }
    }

    
    [ActionCategory(ActionCategory.Animator)]
    [Tooltip("角色动画")]
    public class RoleAnimation : RoleAnimationBase
    {
        [RequiredField]
        public EMainRoleAnimation anim;

        public override void OnEnterImpl()
        {
            base.OnEnterImpl();

            SingletonClass<RoleLog>.Singleton.AddLog(roleObject.Value.name, string.Format("{0} anim {1}", Owner.name, anim.ToString() ));
        }

        protected override int GetAnim()
        {
            return (int)anim;
        }
    }

    [ActionCategory(ActionCategory.Animator)]
    [Tooltip("猫动画")]
    public class CatAnimation : RoleAnimationBase
    {
        [RequiredField]
        public ECatAnimation anim;
        protected override int GetAnim()
        {
            return (int)anim;
        }
    }


    [ActionCategory(ActionCategory.Animator)]
    [Tooltip("角色动画")]
    public abstract class RoleAnimationOnceBase : FsmStateActionFastFinish
    {
        [RequiredField]
        public FsmGameObject roleObject;
        /// <summary>
        /// Cached on entry so the subclasses' OnUpdate can poll this role's Animator parameters.
        /// </summary>
        protected Animator m_animator;

        protected abstract int GetAnim();

       

        public override void OnEnterImpl()
        {
            RoleController role = roleObject.Value.GetComponent<RoleController>();

            m_animator = role.m_animator;
            role.ChangeAnimState( GetAnim());
        }
    }

    [ActionCategory(ActionCategory.Animator)]
    [Tooltip("角色动画")]
    public class RoleAnimationOnce : RoleAnimationOnceBase
    {
        [RequiredField]
        public EMainRoleAnimation anim;

        public override void OnEnterImpl()
        {
            base.OnEnterImpl();
            // AnimSignal is raised here, and OnUpdate finishes only after it reads false again, so
            // it must be cleared elsewhere for the action to end.
            m_animator.SetBool("AnimSignal", true);
            SingletonClass<RoleLog>.Singleton.AddLog(roleObject.Value.name, string.Format("{0} anim once {1}", Owner.name, anim.ToString()));
        }

        protected override int GetAnim()
        {
            return (int)anim;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if(!m_animator.GetBool("AnimSignal"))
            {
                Finish();
            }
        }
    }


    [ActionCategory(ActionCategory.Animator)]
    [Tooltip("角色动画")]
    public class CatAnimationOnce : RoleAnimationOnceBase
    {
        [RequiredField]
        public ECatAnimation anim;
        protected override int GetAnim()
        {
            return (int)anim;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Finishes once the Animator's animation integer no longer equals this action's value.
            if (m_animator.GetInteger("animation")!=GetAnim())
            {
                Finish();
            }
        }
    }


    [ActionCategory(ActionCategory.Animator)]
    [Tooltip("角色移动")]
    public class RoleDepthChange : FsmStateActionFastFinish
    {
        [RequiredField]
        public FsmOwnerDefault roleObject;

        [RequiredField]
        public FsmInt change;

        public override void OnEnterImpl()
        {
            // Uses the FSM owner unless the inspector specifies another GameObject.
            GameObject roleGameObject = base.Owner;
            if(roleObject.OwnerOption == OwnerDefaultOption.SpecifyGameObject)
            {
                roleGameObject = roleObject.GameObject.Value;
            }

            RoleController3D role = roleGameObject.GetComponent<RoleController3D>();

            // change is passed through unchanged, so its meaning is left to ChangeDepth.
            role.ChangeDepth(change.Value);
            Finish();
        }
    }
}
