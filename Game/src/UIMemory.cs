/*
 * Plays a story image sequence and then a dialog line. Show builds the dialog info, stores the
 * dialog window that UIDialogBase.SetInfo returns, loads the textures and opens this window.
 * OnShow fades the finish image in over the story board. When that fade ends, ImagePlayEnd swaps
 * the board for the dialog area and opens the stored dialog window. Closing the dialog window runs
 * OnClose, which hides that window and this one.
 */
using UnityEngine;
using System;

public class UIMemory : UIDialogScale
{
	UITexture m_image;
	Transform m_imageBoard;
	Transform m_dialogImageTrans;
	UITexture m_imageFinish;
	UITexture m_imageBlack;
	UIDialogBase m_uiBase;

	public override void OnCreate()
	{
		base.OnCreate ();

		m_imageBoard = GetChildComponent<Transform> ("ImageBoard");
		m_dialogImageTrans = GetChildComponent<Transform> ("DialogImage");
		m_image = GetChildComponent<UITexture> ("Image");
		m_imageBlack = m_imageBoard.FindChild<UITexture>("ImageBlack");
		m_imageFinish = m_imageBoard.FindChild<UITexture>("ImageFinish");
		AddChildComponentMouseClick ("CloseBtn", OnBackKey);
	}

	public override void OnBackKey ()
	{
	}

    public override void OnShow()
	{
		base.OnShow ();

		// The HUD is hidden while the memory plays, and the image board starts visible with the
		// dialog area hidden until the fade ends.
		HudManager.Instance.HideAllItem ();
        m_imageBoard.gameObject.SetActive(true);
		m_dialogImageTrans.gameObject.SetActive (false);
		var tweenAlpha = m_imageFinish.GetComponent<TweenAlpha>();
		tweenAlpha.ResetToBeginning ();
		tweenAlpha.PlayForward ();
		m_imageBlack.GetComponent<TweenAlpha> ().ResetToBeginning ();
		// EventDelegate.Set replaces any earlier handler rather than adding one, so showing the
		// window again does not run ImagePlayEnd twice.
		EventDelegate.Set (tweenAlpha.onFinished, ImagePlayEnd);

		// m_uiBase must already be set by Show before this runs, or this line dereferences null.
		m_uiBase.closeWinAction = OnClose;
	}

	void OnClose()
	{
		m_uiBase.HideWindow (true);
		HideWindow (true);
	}

    void ImagePlayEnd()
    {
        m_imageBoard.gameObject.SetActive(false);
		m_dialogImageTrans.gameObject.SetActive (true);
		m_uiBase.ShowWindow ();
    }

	public static void Show(string head, string text, string storyImage, string blackImage,Action callback)
	{
		var info = new UIDialogBase.DialogInfo ();
		info.head = head;
		info.isLeft = true;
		info.dialog = text;
		info.callback = callback;
		info.name = Localization.Get ("Rita");

        var win = UIWindowManager.Singleton.GetUIWindow<UIMemory>();
		win.m_uiBase = UIDialogBase.SetInfo (info);
		// When storyImage is empty, no texture is loaded, so the finish and black images keep
		// whatever textures an earlier call gave them.
		if (string.IsNullOrEmpty (storyImage)) {
			win.m_image.gameObject.SetActive (false);
		} else {
			win.m_image.gameObject.SetActive (true);
			win.m_image.mainTexture = Resources.Load<Texture> ("Image/" + storyImage);

			win.m_imageFinish.mainTexture = Resources.Load<Texture> ("Image/" + storyImage);
			win.m_imageBlack.mainTexture = Resources.Load<Texture> ("Image/" + blackImage);
		}

		win.ShowWindow ();
	}
}
