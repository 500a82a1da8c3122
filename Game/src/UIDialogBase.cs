/*
 * Shows speaker heads, names and typewriter-animated dialog text. SetInfo prepares one line with a
 * single speaker. StartList together with repeated NextDialog calls drives a two-speaker
 * conversation. Each tap or back key first completes the typing, then runs the line's callback and
 * finally closeWinAction.
 */
using UnityEngine;

public class UIDialogBase : UIDialogScale {
	/// <summary>
	/// A single dialog line. isLeft selects the speaker side, head is a prefab path under
	/// "Map/UI/", and callback runs after the line is dismissed.
	/// </summary>
	public class DialogInfo
	{
		public string dialog;
		public bool isLeft = false;
		public System.Action callback;

		public string head;
		public string name;
	}
	/// <summary>
	/// Adds a second speaker and the story image used by list conversations.
	/// </summary>
	public class DialogListInfo : DialogInfo
	{
		public string head2;
		public string name2;
		public string storyImage;
	}
	private UILabel m_dialogTxt;
	private UILabel m_nameL;
	private UILabel m_nameR;
	private Transform m_headL;
	private Transform m_headR;
	private TweenScale m_aniL;
	private TweenScale m_aniR;
	private TypewriterEffect m_typeWriter;
	private UISprite m_bg;

	/// <summary>
	/// Becomes true when typing completes or is skipped. It decides whether the next tap skips
	/// typing or advances.
	/// </summary>
	private bool m_isFinish;
	private System.Action m_cb;
    /// <summary>
    /// Pending text from SetInfo, applied and cleared on the next OnShow.
    /// </summary>
    private string m_text;    

	/// <summary>
	/// Invoked at most once after the line is dismissed, then cleared.
	/// </summary>
	public System.Action closeWinAction;

	public override void OnCreate()
	{
		base.OnCreate();
		m_dialogTxt = GetChildComponent<UILabel>("DialogTxt");
		m_headL = GetChildComponent<Transform>("HeadL");
		m_headR = GetChildComponent<Transform>("HeadR");
		m_nameL = GetChildComponent<UILabel>("NameL");
        m_nameR = GetChildComponent<UILabel>("NameR");
		m_bg = GetChildComponent<UISprite>("BG");

		m_aniL = m_headL.GetComponent<TweenScale>();
		m_aniR = m_headR.GetComponent<TweenScale>();
		m_typeWriter = m_dialogTxt.GetComponent<TypewriterEffect>();

		AddChildComponentMouseClick("CloseBtn", OnBackKey);
	}

	public override void OnBackKey()
	{
		// The first press only completes the typewriter. The callback runs on a later press.
		if(!m_isFinish)
		{
			m_typeWriter.Finish();
			m_isFinish = true;
		}
        else
        {
            if (m_cb != null)
            {
                // Both fields are cleared before their delegates are invoked. Each therefore fires
                // at most once, and a callback that calls NextDialog keeps the new m_cb it
                // assigns.
                System.Action tempCB = m_cb;
                m_cb = null;
                tempCB();
            }
            m_typeWriter.onFinished.Clear();
			if(closeWinAction != null)
			{
				System.Action temp = closeWinAction;
				closeWinAction = null;
				temp();
			}
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        m_isFinish = false;
        // Text is only applied when SetInfo left some pending. Showing again without SetInfo keeps
        // the current text and does not restart typing.
        if(!string.IsNullOrEmpty(m_text))
        {
            m_dialogTxt.text = m_text;
            m_text = null;
            m_typeWriter.ResetToBeginning();
            EventDelegate.Set(m_typeWriter.onFinished, OnTypeFinished);
        }
    }

	/// <summary>
	/// Shows only the speaking side's head and name, and flips the background for a right-side
	/// speaker. It also snaps both head tweens back to their start scale and stops them, so heads
	/// from an earlier list conversation do not stay scaled.
	/// </summary>
	public static UIDialogBase SetInfo(DialogInfo info)
	{
		var ret = UIWindowManager.Singleton.GetUIWindow<UIDialogBase>();
		ret.m_headL.gameObject.SetActive(false);
		ret.m_headR.gameObject.SetActive(false);
		ret.m_nameL.gameObject.SetActive(false);
        ret.m_nameR.gameObject.SetActive(false);
		if(info.isLeft)
		{
			SetHeadPrefab(ret.m_headL, info.head);
			ret.m_nameL.gameObject.SetActive(true);
			ret.m_nameL.text = info.name;
            ret.m_bg.flip = UIBasicSprite.Flip.Nothing;
		}
		else
		{
			SetHeadPrefab(ret.m_headR, info.head);
			ret.m_nameR.gameObject.SetActive(true);
			ret.m_nameR.text = info.name;
            ret.m_bg.flip = UIBasicSprite.Flip.Horizontally;
		}


        ret.m_dialogTxt.text = string.Empty;
        ret.m_text = info.dialog;
        ret.m_cb = info.callback;
		ret.m_aniL.transform.localScale = ret.m_aniL.from;
		ret.m_aniL.enabled = false;
		ret.m_aniR.transform.localScale = ret.m_aniR.from;
		ret.m_aniR.enabled = false;

		return ret;
	}

	/// <summary>
	/// Both speakers stay visible. Each NextDialog then highlights one of them by scale.
	/// </summary>
	public static UIDialogBase StartList(DialogListInfo info)
	{
		var ret = UIWindowManager.Singleton.GetUIWindow<UIDialogBase>();
		ret.m_headL.gameObject.SetActive(true);
		ret.m_headR.gameObject.SetActive(true);
		ret.m_nameL.gameObject.SetActive(true);
        ret.m_nameR.gameObject.SetActive(true);
		SetHeadPrefab(ret.m_headL, info.head);
		SetHeadPrefab(ret.m_headR, info.head2);
		ret.m_nameL.text = info.name;
		ret.m_nameR.text = info.name2;
		return ret;
	}

	public void NextDialog(bool isLeft, string dialog, string headChange, System.Action callback)
	{
		m_cb = callback;
		m_dialogTxt.text = dialog;
		m_typeWriter.ResetToBeginning();
        EventDelegate.Set(m_typeWriter.onFinished, OnTypeFinished);
		m_isFinish = false;

		// The speaking head tweens from its current scale to full size and the other to 0.9.
		// Starting from the current scale keeps the change smooth when the same side speaks twice.
		const float scale = 0.9f;

		if(isLeft)
		{
			m_bg.flip = UIBasicSprite.Flip.Nothing;

			// A non-empty headChange swaps that side's head prefab before the scale tween starts.
			if(!string.IsNullOrEmpty(headChange))
			{
				SetHeadPrefab(m_headL, headChange);
			}
            m_aniL.from = m_aniL.transform.localScale;
            m_aniL.to = Vector3.one;
            m_aniL.ResetToBeginning();
            m_aniL.PlayForward();

			m_aniR.from = m_aniR.transform.localScale;
            m_aniR.to = new Vector3(scale,scale,scale);
            m_aniR.ResetToBeginning();
            m_aniR.PlayForward();
		}
		else
		{
			m_bg.flip = UIBasicSprite.Flip.Horizontally;

			if(!string.IsNullOrEmpty(headChange))
			{
				SetHeadPrefab(m_headR, headChange);
			}

            m_aniL.from = m_aniL.transform.localScale;
            m_aniL.to = new Vector3(scale, scale, scale);
            m_aniL.ResetToBeginning();
            m_aniL.PlayForward();

            m_aniR.from = m_aniR.transform.localScale;
            m_aniR.to = Vector3.one;
            m_aniR.ResetToBeginning();
            m_aniR.PlayForward();
        }
	}

	/// <summary>
	/// Existing children are destroyed first, so at most one loaded head sits under the anchor.
	/// </summary>
	private static void SetHeadPrefab(Transform trans, string path)
	{
        if (trans.childCount > 0)
        {
            NGUITools.DestroyChildren(trans);
        }
		Util.LoadPrefabAtParent("Map/UI/" + path, trans);
		trans.gameObject.SetActive(true);
	}

	private void OnTypeFinished()
	{
		m_isFinish = true;
	}

}
