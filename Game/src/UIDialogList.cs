/*
 * Runs a two-speaker conversation on top of UIDialogBase and adds a story image that slides with
 * each speaker change. StartList resets the slide and sets up both speakers. Each NextDialog
 * forwards the line to the base window and moves the image toward the speaker's side.
 */
using UnityEngine;

public class UIDialogList : UIDialogScale
{
	private UIDialogBase m_uiBase;
	private UITexture m_image;
	private TweenPosition m_imageAnim;

	/// <summary>
	/// Keeps the first NextDialog from moving the image, so it stays at the position StartList
	/// reset it to.
	/// </summary>
	private bool m_firstDialog;

	public override void OnCreate()
	{
		base.OnCreate();
		m_imageAnim = GetChildComponent<TweenPosition>("ImageAnim");
		m_image 	= m_imageAnim.transform.FindChild<UITexture>("Image");
		AddChildComponentMouseClick("CloseBtn", OnBackKey);
	}

    public override void OnBackKey()
    {
    }

	public override void OnShow()
	{
		base.OnShow();
		m_uiBase.ShowWindow();
	}

	/// <summary>
	/// Hiding this window also hides the base dialog window.
	/// </summary>
	public override void OnHide()
	{
		base.OnHide();
		m_uiBase.HideWindow(true);
		HideWindow(true);
	}

	public static UIDialogList StartList(UIDialogBase.DialogListInfo info)
	{
		var ret = UIWindowManager.Singleton.GetUIWindow<UIDialogList>();
		ret.m_firstDialog = true;
		ret.m_imageAnim.ResetToBeginning();
		ret.SetStoryImage(info.storyImage);
		ret.m_uiBase = UIDialogBase.StartList(info);
		return ret;
	}

	public void NextDialog(bool isLeft, string dialog, string headChange, System.Action callback)
	{
		m_uiBase.NextDialog(isLeft, dialog, headChange, callback);
		// A left speaker plays the image tween in reverse and a right speaker plays it forward.
		if(isLeft)
		{
			if(!m_firstDialog)
			{
				m_imageAnim.PlayReverse();
			}
		}
		else
		{
			if(!m_firstDialog)
			{
				m_imageAnim.PlayForward();
			}
		}
		m_firstDialog = false;
	}

	private static void SetHeadPrefab(Transform trans, string path)
	{
		if(trans.childCount > 0)
		{
			NGUITools.DestroyChildren(trans);
		}
		Util.LoadPrefabAtParent("Map/UI/" + path, trans);
		trans.gameObject.SetActive(true);
	}

    private void SetStoryImage(string storyImage)
    {
		m_image.mainTexture = Resources.Load<Texture>("Image/"+storyImage);
    }
}
