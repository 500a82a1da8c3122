/*
 * PlayMaker action that shows or hides a speech bubble over a role. When visible, it reuses the
 * role's existing bubble, or loads the bubble prefab asynchronously and builds it in a coroutine.
 * Either way it then sets the localized dialog text. Finish runs only after the text is set, or at
 * once when hiding.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Animator)]
    [Tooltip("角色说话")]
    public class RoleDialog : FsmStateAction
    {
        [RequiredField]
        public FsmGameObject roleObject;

        public FsmString dialog;

        [RequiredField]
        public FsmBool visible = true;

        private void OnLoadFinished(GameObject prefab)
        {
            // The coroutine runs on CastleApplication because a PlayMaker action is not a
            // MonoBehaviour.
            CastleApplication.Singleton.StartCoroutine(LoadFinishProgress(prefab));
        }

        IEnumerator LoadFinishProgress(GameObject prefab)
        {
            // Each yield waits one frame, spreading instantiation, text setup and Finish across
            // successive frames.
            yield return 0;
            GameObject bubble = GameObject.Instantiate<GameObject>(prefab);
            bubble.name = prefab.name;
            bubble.transform.parent = roleObject.Value.transform;
            bubble.transform.localScale = Vector3.one;
            RoleController role = roleObject.Value.GetComponent<RoleController>();
            // Storing the bubble in dialogTrans lets later RoleDialog entries reuse it instead of
            // loading it again.
            role.dialogTrans = bubble.transform;
            bubble.GetComponent<MainRoleDialog>().roleTransform = role.transform;
            bubble.transform.position = role.transform.position;

            yield return 0;
            SetDialog(bubble.transform);
            yield return 0;
            Finish();
        }

        public override void OnEnter()
        {
            base.OnEnter();
            RoleController role = roleObject.Value.GetComponent<RoleController>();

            // Visibility is applied first, and this is a no-op while the role has no bubble yet.
            SetDialogVisible(role.dialogTrans,visible.Value);

            if (visible.Value)
            {

                if (role.dialogTrans == null)
                {
                    CastleApplication.Singleton.LoadAsync("Map/UI/RoleDialog", OnLoadFinished);
                }
                else
                {
                    role.dialogTrans.position = role.transform.position;
                    SetDialog(role.dialogTrans);
                    Finish();
                }

            }
            else
            {
                Finish();
            }
        }

        void SetDialog(Transform dialogTrans)
        {
            dialogTrans.GetComponent<MainRoleDialog>().SetDialog(Localization.Get(dialog.Value));
        }

        public static void SetDialogVisible(Transform dialogTrans, bool visible)
        {
            if(dialogTrans != null)
            {
                dialogTrans.gameObject.SetActive(visible);
            }
        }


    }
}
