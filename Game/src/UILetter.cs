/*
 * Shows a letter typed out by a typewriter effect, paired with a dialog window. Show builds the
 * dialog info, gets the dialog window from UIDialogBase.SetInfo, fills the letter labels and shows
 * the letter. The dialog appears when typing finishes, or at once when close is pressed, which
 * also finishes the typing. The dialog's close action hides both windows.
 */
using System;
using UnityEngine;

public class UILetter : UIDialogScale
{
	public UILetter()
	{	
	}

    private TypewriterEffect m_typeWriter;
    private UILabel m_sender;
    private UILabel m_reciever;
    private UILabel m_content;
	private UIDialogBase m_uiBase;

    public override void OnCreate()
    {
        base.OnCreate();

        this.m_content = this.GetChildComponent<UILabel>("Content");
        this.m_sender = this.GetChildComponent<UILabel>("Sender");
        this.m_reciever = this.GetChildComponent<UILabel>("Reciever");

        this.AddChildComponentMouseClick("CloseBtn", this.OnClose);

        this.m_typeWriter = this.m_content.GetComponent<TypewriterEffect>();
    }

    /// <summary>
    /// The back key does nothing here.
    /// </summary>
    public override void OnBackKey()
    {}

    public override void OnShow()
    {
        base.OnShow();

        // Cleared before the reset so earlier handlers are dropped; Set then installs the single
        // current one.
        m_typeWriter.onFinished.Clear();

        m_typeWriter.ResetToBeginning();

        EventDelegate.Set(this.m_typeWriter.onFinished, this.OnTypeFinished);

		// m_uiBase must already have been set by Show before this window shows.
		m_uiBase.closeWinAction = CloseWindow;
    }

	void CloseWindow()
	{
		m_uiBase.HideWindow (isPlayBlurAnim: true);
		HideWindow (isPlayBlurAnim: true);
	}

	public static void Show(String head, String sender, String reciever, String letterContent, String dialog, Action callback)
    {
        UIDialogBase.DialogInfo dialogInfo = new UIDialogBase.DialogInfo();

        dialogInfo.head = head;
        dialogInfo.isLeft = true;
        dialogInfo.dialog = dialog;
        dialogInfo.callback = callback;
        dialogInfo.name = Localization.Get("Rita");

        UILetter letter = UIWindowManager.Singleton.GetUIWindow<UILetter>();
		letter.m_uiBase = UIDialogBase.SetInfo(dialogInfo);
		// Literal backslash-n sequences in the text become real line breaks.
		letterContent = letterContent.Replace ("\\n", "\n");
        letter.m_content.text = letterContent;
        letter.m_sender.text = sender;
        letter.m_reciever.text = reciever;
        letter.ShowWindow();
    }

    void OnTypeFinished()
    {
        if(!this.m_uiBase.Visible)
            this.m_uiBase.ShowWindow();
    }

    void OnClose()
    {
        // If the dialog is already visible, pressing close here does nothing.
        if(!this.m_uiBase.Visible)
        {
            this.m_typeWriter.Finish();
            this.m_uiBase.ShowWindow();
        }
    }
}
