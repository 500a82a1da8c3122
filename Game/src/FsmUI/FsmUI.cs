/*
 * On Start, reparents this object under the first UI anchor, resets its scale and position, then
 * calls the subclass Init.
 */
using UnityEngine;

namespace FsmUI
{
    public abstract class FsmUI : MonoBehaviour
    {
        void Start()
        {
            this.transform.parent = UIWindowManager.Singleton.UIAnchorObject[0].transform;
            this.transform.localScale = Vector3.one;
            this.transform.localPosition = Vector3.zero;

            Init();
        }

        protected abstract void Init();
    }

}
