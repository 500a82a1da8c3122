/*
 * Shrinks dialog windows to fit screens narrower than 1136 units. Wider screens keep scale 1.
 */
using UnityEngine;

public abstract class UIDialogScale : UIWindow {

	public override void OnCreate()
	{
		base.OnCreate();
		// A width of 960 gives about 0.845 on X and Y, while Z stays 1.
		var scaleX = CastleApplication.Singleton.Width / 1136.0f;
        if (scaleX < 1.0f)
		    mUIObject.transform.localScale = new Vector3(scaleX, scaleX, 1);
	}
}
