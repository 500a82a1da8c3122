using UnityEngine;

// Short on-screen notices: a label shown in the middle of the screen for some seconds.
public class InGameNoticeManager
{
    public static InGameNoticeManager Instance { get; } = new InGameNoticeManager();

    public void AddNotice(string text, float seconds)
    {
        GameObject notice = Object.Instantiate(Resources.Load("UIPrefab/InGameNotice")) as GameObject;
        notice.name = "InGameNotice";
        notice.transform.parent = UIWindowManager.Singleton.UIAnchorObject[(int)UIWindowManager.Anchor.Center].transform;
        notice.transform.localPosition = Vector3.zero;
        notice.transform.localScale = Vector3.one;
        UIToolkits.FindComponent<UILabel>(notice.transform, "Label").text = text;
        Timer.AddDelayFunc(seconds, () => Object.Destroy(notice));
    }
}
