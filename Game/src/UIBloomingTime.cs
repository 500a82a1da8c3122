/*
 * Centre-anchored window on the game camera that rewards a combo. The count picks one of three
 * child objects to show with a matching sound, hides the other two, and then shows the window.
 */
using UnityEngine;

public class UIBloomingTime : UIWindow
{
    public override UIWindowManager.Anchor GetDefaultAnchor()
    {
        return UIWindowManager.Anchor.Center;
    }
    public override UIWindow.WindowCamera GetDefaultCamera()
    {
        return UIWindow.WindowCamera.GameCamera;
    }
    public override void OnCreate()
    {
        base.OnCreate();
    }

	public void ShowBlooming (int combcount) { 
		// For example, 5 shows Excellent4, 8 shows Excellent6 and 12 shows Excellent8. The ranges
		// split at 7 and 10, so exactly one branch runs.
		if(combcount < 7)
		{
			Util.PlaySound("good");
			this.GetChildComponent<Transform>("Excellent4").gameObject.SetActive(true);
            this.GetChildComponent<Transform>("Excellent6").gameObject.SetActive(false);
            this.GetChildComponent<Transform>("Excellent8").gameObject.SetActive(false);
		}
		if(combcount >= 7 && combcount < 10)
		{
			Util.PlaySound("elecellent");
			this.GetChildComponent<Transform>("Excellent4").gameObject.SetActive(false);
			this.GetChildComponent<Transform>("Excellent6").gameObject.SetActive(true);
			this.GetChildComponent<Transform>("Excellent8").gameObject.SetActive(false);
		}
		if(combcount >= 10)
		{
			Util.PlaySound("amazing");
			this.GetChildComponent<Transform>("Excellent4").gameObject.SetActive(false);
			this.GetChildComponent<Transform>("Excellent6").gameObject.SetActive(false);
			this.GetChildComponent<Transform>("Excellent8").gameObject.SetActive(true);
		}
		// The window is shown for any count. Zero or negative counts take the first branch.
		ShowWindow();
	}
}
