/*
 * Shrinks the window's UI root by screen width over 1136, so width 852 gives 0.75; it never
 * enlarges it.
 */
using UnityEngine;

public abstract class UINarrowWindow:UIWindow {
    protected UINarrowWindow() {
    }

    public override void OnCreate() {
        float scale=(float)CastleApplication.Singleton.Width/1136f;
        if(scale<1) {
            mUIObject.transform.localScale=new Vector3(scale,scale,1f);
        }
    }
}
