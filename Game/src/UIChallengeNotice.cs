/*
 * Window type with no members beyond those of UIWindow.
 */
using UnityEngine;


public class UIChallengeNotice : UIWindow
{

}
