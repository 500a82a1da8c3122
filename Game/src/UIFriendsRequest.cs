/*
 * Registers a window named "UIFriendsRequest" that exposes a public RefreshFriends method.
 */
using UnityEngine;

public class UIFriendsRequest : UIWindow
{
    public UIFriendsRequest()
        :base("UIFriendsRequest")
    {
    }

	public void RefreshFriends ()
	{
	}
}
