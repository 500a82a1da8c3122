/*
 * Shows a five-star rating window whose OK button stays disabled until a star is picked. Picking
 * the fifth star sets the "UICommentGoToStore" flag in DB. When analytics is enabled, the rating
 * is sent as a design event.
 */
using UnityEngine;
using GameAnalyticsSDK.Wrapper;

public class UICommentStar : UIWindow
{
	private UIButton m_okBtn;

	/// <summary>
	/// Star buttons in display order. Index i is named "Star"+(i+1) in the prefab.
	/// </summary>
	private UIButton[] m_starBtn = new UIButton[5];

	/// <summary>
	/// Selected star index from 0 to 4. OnShow resets it to -1, which means nothing is selected.
	/// </summary>
	private int m_star = 0;
	
	public override UIWindowManager.Anchor GetDefaultAnchor()
	{
		return UIWindowManager.Anchor.Bottom;
	}
	
	public override void OnCreate()
	{
		base.OnCreate();
		for(int i = 0; i < 5; ++i)
		{
			// The loop variable is shared by every iteration, so this per-iteration copy is
			// needed. Without it, each delegate would see the final value 5.
			int index = i;
			m_starBtn[i] = AddButtonClick("Star" + (i+1), delegate() {
				OnStarClick(index);
			});
		}
		m_okBtn = AddButtonClick("OKBtn", OnOk);
	}

	/// <summary>
	/// Left empty, so the back key cannot dismiss the rating window.
	/// </summary>
	public override void OnBackKey()
	{
	}

	public override void OnShow()
	{
		base.OnShow();
		m_okBtn.isEnabled = false;
		m_star = -1;
		RefreshStar();
	}

	private void OnOk()
	{
		HideWindow(true);
		if(m_star == 4)
		{
			DB.SetInt("UICommentGoToStore", 1);
		}

		if(GameEnviroment.Instance.EnableGA)
		{
			// The event name is one-based: picking the third star (m_star 2) sends
			// "Comment:Star3".
			GA_Wrapper.AddDesignEvent("Comment:Star" + (m_star + 1));
		}
	}

	private void OnStarClick(int index)
	{
		m_star = index;
		RefreshStar();
	}

	/// <summary>
	/// Lights every star up to and including m_star and dims the rest to translucent black. With
	/// m_star 2, stars 0 to 2 are white and 3 to 4 are dimmed. With -1, every star is dimmed and OK
	/// is disabled.
	/// </summary>
	private void RefreshStar()
	{
		m_okBtn.isEnabled = m_star >= 0;
		for(int i = 0; i < 5; ++i)
		{
			var sprite = m_starBtn[i].transform.FindChild<UISprite>("Image");
			if(i <= m_star)
			{
				sprite.color = Color.white;
			}
			else
			{
				sprite.color = new Color(0,0,0,90.0f/255);
			}
		}
	}
}
