/*
 * Window type that gives callers a RefreshBlocker method.
 */
using UnityEngine;

public class UIBlocker : UIWindow
{
    public void RefreshBlocker() { }
}
