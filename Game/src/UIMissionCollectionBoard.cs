/*
 * Pages through the player's collections two at a time, showing them on a left and a right panel.
 * Reset must run before Refresh, because it fetches the data array and returns to page 0. The
 * arrow buttons move the page and call Refresh again, which sets arrow visibility and fills both
 * panels.
 */
using UnityEngine;

public class UIMissionCollectionBoard  
{
	private Transform m_trans;

	//顺序显示
	private Transform m_page1;
	private Transform m_page2;

	private UIButton m_leftBtn;
	private UIButton m_rightBtn;
	private int m_pageId;

	private CollectionManager.Collection[] m_datas;

	public UIMissionCollectionBoard(Transform trans)
	{
		m_trans = trans;
		m_page1 = trans.FindChild ("Page1");
		m_page2 = trans.FindChild ("Page2");
		m_leftBtn = trans.FindChild<UIButton> ("LeftBtn");
		m_rightBtn = trans.FindChild<UIButton> ("RightBtn");

		trans.AddChildComponentMouseClick ("LeftBtn", OnLeftBtn);
		trans.AddChildComponentMouseClick ("RightBtn", OnRightBtn);
	}

	public void Reset()
	{
		m_pageId = 0;
		m_datas = SingletonClass<CollectionManager>.Singleton.GetCollectionDatas ();
	}

	public void SetActive(bool active)
	{
		m_trans.gameObject.SetActive (active);
	}

	public void Refresh()
	{
		if(m_pageId<=0)
		{
			m_leftBtn.gameObject.SetActive (false);
		}
		else
		{
			m_leftBtn.gameObject.SetActive (true);
		}

		// The last page is (Length-1)/2. With 5 items that is 2, and page 2 shows index 4 and
		// hides the right panel for index 5. With 0 items, -1/2 truncates to 0, so both arrows and
		// both panels are hidden.
		if(m_pageId>=(m_datas.Length-1)/2)
		{
			m_rightBtn.gameObject.SetActive (false);
		}
		else
		{
			m_rightBtn.gameObject.SetActive (true);
		}

		RefreshPage (m_page1, m_pageId * 2);
		RefreshPage (m_page2, m_pageId * 2 + 1);
	}

	void RefreshPage(Transform page, int index)
	{
		// An index past the end hides the panel, which covers an odd item count on the last page.
		if (index<0 || index >= m_datas.Length) 
		{
			page.gameObject.SetActive (false);
			return;
		}

		page.gameObject.SetActive (true);
		var name = page.FindChild<UILabel> ("Name");
		var desc = page.FindChild<UILabel> ("Desc");
		var image = page.FindChild<UISprite> ("CollectionImg");

		desc.text = Localization.Get ("CollectionDesc" + m_datas [index].id);
		name.text = Localization.Get ("CollectionName" + m_datas [index].id);
		image.spriteName = m_datas [index].spriteName;
	}

	void OnLeftBtn()
	{
		m_pageId--;
		Refresh ();
		Util.PlaySound ("Button");
	}

	void OnRightBtn()
	{
		m_pageId++;
		Refresh ();
		Util.PlaySound ("Button");
	}
}
