/*
 * PlayMaker actions that load, place and drive role objects. RoleLoad loads a role prefab
 * asynchronously, instantiates it under the main map and positions it; for Cat it first preloads
 * the render target over several frames. The other actions attach effects or items to a role, read
 * its render target, turn it, move it through its mover until a callback ends the move, or set its
 * position. Moves and placements are logged, and a target outside the walkable map is reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
		
	[ActionCategory(ActionCategory.Role)]
	[Tooltip("加载角色")]
    public class RoleLoad : FsmStateAction
	{
        [RequiredField]
        public FsmString role;
        /// <summary>
        /// Optional. When set, it ends up holding the instantiated role.
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmGameObject storeResult;
        [RequiredField]
        public FsmVector2 position;
        public override void OnEnter()
		{
			base.OnEnter();
            // Loads from Map/Role/ plus the role name. The action finishes only after the callback
            // has instantiated the role.
            CastleApplication.Singleton.LoadAsync("Map/Role/" + role.Value, OnLoadFinished);
        }

        void OnLoadFinished(UnityEngine.GameObject prefab)
        {
            // Exact, case-sensitive match on the role name.
            if (role.Value == "Cat")
            {
                // The cat path runs as a coroutine hosted by the application singleton.
                CastleApplication.Singleton.StartCoroutine(LoadFinishProgress(prefab));
            }
            else
            {
                _OnLoadFinished(prefab);
            }
        }

        IEnumerator LoadFinishProgress(UnityEngine.GameObject prefab)
        {
            // Each yield return 0 waits one frame, so loading, instantiating and handing off
            // happen in separate frames.
            yield return 0;
            var catRole = prefab.GetComponent<CatController>();
            if (catRole != null)
            {
                UnityEngine.GameObject renderTargetPrefab = UnityEngine.Resources.Load(catRole.prefabRef.prefabPath) as UnityEngine.GameObject;
                yield return 0;
                var catPreCube = UnityEngine.GameObject.Instantiate(renderTargetPrefab);
                catPreCube.transform.parent = MapGlobal.renderTargetParent;
                // Kept in a static field of CatController and parented under the render-target
                // root.
                CatController.preloadRenderTarget = catPreCube;
                yield return 0;
            }
            // Also runs when the prefab has no CatController.
            _OnLoadFinished(prefab);
        }

        void _OnLoadFinished(UnityEngine.GameObject prefab)
        { 
            var role = UnityEngine.GameObject.Instantiate(prefab);
            // Copying the name keeps Unity's (Clone) suffix off the instance.
            role.name = prefab.name;
            role.transform.parent = MapGlobal.MainMap.transform;
            // A role without a RoleController3D keeps this local position of (1,1,1) and ignores
            // position.
            role.transform.localPosition = UnityEngine.Vector3.one;
            role.transform.localScale = UnityEngine.Vector3.one;
            if (storeResult != null)
            {
                storeResult.Value = role;
            }
            var ctrl3d = role.GetComponent<RoleController3D>();
            if (ctrl3d != null)
            {
                ctrl3d.pos = position.Value;
                ctrl3d.UpdateTransform();
                if (storeResult != null)
                {
                    storeResult.Value = ctrl3d.gameObject;
                }
            }
            // Finish is reached only here, so the state waits for the asynchronous load.
            Finish();
        }
    }

	[ActionCategory(ActionCategory.Role)]
	[Tooltip("获得rendertarget")]
    public class RoleGetRenderTarget : FsmStateAction
    {
        [RequiredField()]
        public FsmGameObject roleObject;
        [RequiredField()]
        public FsmGameObject storeResult;

        public override void OnEnter()
        {
            base.OnEnter();
            // The role object needs a RoleController. The result is whatever GetRenderTarget
            // returns.
            RoleController role = roleObject.Value.GetComponent<RoleController>();
            storeResult.Value = role.GetRenderTarget();
            Finish();
        }
    }

    [ActionCategory(ActionCategory.Role)]
    [Tooltip("加载特效")]
    public class RoleLoadEffect : FsmStateAction
    {
        [RequiredField()]
        public FsmGameObject roleObject;
        [RequiredField()]
        public FsmGameObject prefab;
        [UIHint(UIHint.Variable)]
        public FsmGameObject storeResult;
       
        public override void OnEnter()
        {
            base.OnEnter();
            // With a null prefab the action finishes at once and leaves storeResult untouched.
            if (prefab.Value != null)
            {
                // Needs a RoleController3D on the role object.
                RoleController3D role = roleObject.Value.GetComponent<RoleController3D>();
                var effect = role.LoadEffect(prefab.Value);
                if (storeResult != null)
                {
                    storeResult.Value = effect;
                }
            }
            Finish();
        }
    }

    [ActionCategory(ActionCategory.Role)]
    [Tooltip("加载道具")]
    public class RoleLoadItem : FsmStateAction
    {
        [RequiredField()]
        public FsmGameObject roleObject;
        [RequiredField()]
        public FsmGameObject prefab;
        [UIHint(UIHint.Variable)]
        public FsmGameObject storeResult;
        public override void OnEnter()
        {
            base.OnEnter();
            // Same contract as RoleLoadEffect, but it goes through LoadItem.
            if (prefab.Value != null)
            {
                RoleController3D role = roleObject.Value.GetComponent<RoleController3D>();
                var item = role.LoadItem(prefab.Value);
                if (storeResult != null)
                {
                    storeResult.Value = item;
                }
            }
            Finish();
        }
    }

	[ActionCategory(ActionCategory.Role)]
	[Tooltip("角色方向")]
    public class RoleLookAt : FsmStateAction
    {
        [RequiredField()]
        public FsmVector2 dir;
        [RequiredField()]
        public FsmGameObject roleObject;
        public override void OnEnter()
        {
            base.OnEnter();
			// Needs a RoleController on the role object. dir is passed as given.
			var roleCtrl = roleObject.Value.GetComponent<RoleController>();
            // Turns once on entry. Finish waits for the first update, one frame later.
            roleCtrl.LookAt(dir.Value);
        }

        public override void OnUpdate()
        {
            Finish();
        }
    }

	[ActionCategory(ActionCategory.Role)]
	[Tooltip("角色移动")]
    public class RoleMove : FsmStateActionFastFinish
    {
        [RequiredField()]
        public FsmVector2 target;

        [RequiredField()]
        public float speed = 1.0f;
        [RequiredField()]
        public FsmOwnerDefault roleObject;
        [RequiredField()]
        public ERoleAnimCommon moveAnim = ERoleAnimCommon.walk;
        [RequiredField()]
        public FsmBool isRouting;

        RoleMover m_mover;
        RoleController m_roleController;

        float originSpeed;
        public override void Reset()
        {
            base.Reset();
            m_mover = null;
        }

        public override void OnEnterImpl()
        {
            // Acts on the FSM owner unless roleObject names another game object.
            UnityEngine.GameObject roleGameObject = Owner;
            if (roleObject.OwnerOption == OwnerDefaultOption.UseGameObject)
            {
                roleGameObject = roleObject.GameObject.Value;
            }
            m_mover = roleGameObject.GetComponent<RoleMover>();
            m_roleController = roleGameObject.GetComponent<RoleController>();
            originSpeed = m_mover.SPEED;
            // A target within 0.01 of the current position ends at once through OnMoveEnd without
            // starting the mover. For example, going from (3,4) to (3.005,4) is only 0.005 away.
            if ((m_roleController.pos - target.Value).magnitude < 0.01f)
            {
                OnMoveEnd();
                return;
            }
            m_mover.target = target.Value;
            m_mover.signalStartMove = true;
            // On the moving path, OnMoveEnd is registered here as the callback, and it is what
            // finishes the action.
            m_mover.moveEndCallback = OnMoveEnd;
            m_mover.isRouting = isRouting.Value;
            m_mover.SPEED = speed;
            m_roleController.ChangeAnimState(m_roleController.CommonToSpecifyAnimationValue(moveAnim));
            if (m_roleController.m_animator != null)
            {
                m_roleController.m_animator.speed = speed;
            }
            //assert target is routing map
            if (m_roleController.TestRouting())
            {
                // Coordinates are truncated to ints for the routing check. For example, (12.7,
                // 3.9) tests cell (12,3).
                if (!MapGlobal.MainMap.IsInRouting((int)target.Value.x, (int)target.Value.y))
                {
                    UnityEngine.Debug.LogError(string.Format("注意，角色的移动目标不在可行走范围,{0},{1},{2}",Owner.name,(int)target.Value.x,(int)target.Value.y));
                    // When the owner's name starts with FSMMainRoleIdle, an unwalkable target
                    // turns off the main role's idle FSM and logs that.
                    if (Owner.name.StartsWith("FSMMainRoleIdle"))
                    {
                        MapGlobal.MainRole.IdleFsmEnable = false;
                        SingletonClass<RoleLog>.Singleton.AddLog("RoleMove IdleFsmEnable false");
                    }
                }
            }
            SingletonClass<RoleLog>.Singleton.AddLog(m_roleController.gameObject.name, string.Format("{0} move ({1},{2})", Owner.name, (int)target.Value.x, (int)target.Value.y));
        }
        void OnMoveEnd()
        {
            // Restores the speed saved on entry; on the early-exit path it is the speed unchanged.
            m_mover.SPEED = originSpeed;
            Finish();
            // The idle animation is set after Finish. Animator speed goes back to 1 whatever speed
            // was used.
            m_roleController.ChangeAnimState(m_roleController.CommonToSpecifyAnimationValue(ERoleAnimCommon.idle));
            if (m_roleController.m_animator != null)
            {
                m_roleController.m_animator.speed = 1.0f;
            }
        }
    }

	[ActionCategory(ActionCategory.Role)]
	[Tooltip("设置角色位置")]
    public class RolePosition : FsmStateAction
    {
        [RequiredField()]
        public FsmOwnerDefault roleObject;
        [RequiredField()]
        public FsmVector2 pos;
        public RolePosition()
        {
        }
        public override void OnEnter()
        {
            base.OnEnter();

            // Same owner rule as RoleMove.
            UnityEngine.GameObject roleGameObject = Owner;
            if (roleObject.OwnerOption == OwnerDefaultOption.UseGameObject)
            {
                roleGameObject = roleObject.GameObject.Value;
            }
            RoleController role = roleGameObject.GetComponent<RoleController>();


            role.pos = pos.Value;
            // Sets the logical position and applies it to the transform. The routing check below
            // only logs an error and does not undo the placement.
            role.UpdateTransform();
            //assert target is routing map
            if (role.TestRouting())
            {
                if (!MapGlobal.MainMap.IsInRouting((int)pos.Value.x, (int)pos.Value.y))
                {
                    UnityEngine.Debug.LogError("注意，设置的角色位置不在可行走范围," + Owner.name);
                }
            }
            SingletonClass<RoleLog>.Singleton.AddLog(role.gameObject.name, string.Format("{0} set pos({1},{2})", Owner.name, (int)pos.Value.x, (int)pos.Value.y));
            // Finishes in the frame it enters.
            Finish();
        }
    }
}
