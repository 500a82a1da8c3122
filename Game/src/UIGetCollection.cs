/*
 * Shows the popup for a newly gained collection item. Show stores the id and a callback on the
 * shared window before showing it. OnShow fills the title, description and both images from that
 * id and rewinds the tweens. Pressing Get or back hides the body and plays a pop tween on the
 * second image, then a fly tween when the pop ends. Half a second after the fly ends, GetAnimEnd
 * records the collection, hides the window and runs the callback.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

/*
当我们获得一个collection时弹出的窗口
 */
public class UIGetCollection : UIWindow
{

	Transform m_body;
	UISprite m_collectImg;
	UISprite m_collectImg2;
	UILabel m_desc;
	UILabel m_title;
	UIButton m_getBtn;
	Action m_cb;
	int m_id;

	/// <summary>
	/// Pop slot 0 holds the scale tween and slot 1 the rotation tween; fly slot 0 holds the
	/// position tween and slot 1 the alpha tween. Only slot 0 of each drives the next step through
	/// onFinished.
	/// </summary>
	UITweener[] m_popAnim = new UITweener[2];
	UITweener[] m_flyAnim = new UITweener[2];
	public UIGetCollection ()
	{

	}

	public override void OnCreate ()
	{
		base.OnCreate ();
		m_collectImg = GetChildComponent<UISprite> ("CollectionImg");
		m_collectImg2 = GetChildComponent<UISprite> ("CollectionImg2");
		m_desc = GetChildComponent<UILabel> ("Desc");
		m_title = GetChildComponent<UILabel> ("Title");
		m_body = GetChildComponent<Transform> ("Body");

		m_popAnim [0] = m_collectImg2.GetComponent<TweenScale> ();
		m_popAnim [1] = m_collectImg2.GetComponent<TweenRotation> ();

		m_flyAnim [0] = GetChildComponent<TweenPosition> ("CollectAnim");
		m_flyAnim [1] = m_flyAnim [0].GetComponent<TweenAlpha> ();
		

		m_getBtn = AddButtonClick ("GetBtn", OnGetBtn);


	}

	public override void OnShow ()
	{
		base.OnShow ();
		var collection = SingletonClass<CollectionManager>.Singleton.GetCollectionData(m_id);
		m_desc.text = Localization.Get (string.Format ("CollectionDesc{0}", m_id));
		m_title.text = Localization.Get (string.Format ("CollectionName{0}", m_id));
		m_collectImg.spriteName = collection.spriteName;
		m_collectImg2.spriteName = collection.spriteName;
		m_popAnim [0].ResetToBeginning ();
		m_popAnim [1].ResetToBeginning ();
		m_flyAnim [0].ResetToBeginning ();
		m_flyAnim [1].ResetToBeginning ();
		// Rewound and disabled so they rest at their start pose until OnGetBtn enables them.
		m_popAnim [0].enabled = false;
		m_popAnim [1].enabled = false;
		
		m_flyAnim [0].enabled = false;
		m_flyAnim [1].enabled = false;

		m_body.gameObject.SetActive (true);
		m_getBtn.isEnabled = true;

	}

	public override void OnBackKey ()
	{
		OnGetBtn ();
	}

	public static void Show(int id,Action callback){
		UIGetCollection win = UIWindowManager.Singleton.GetUIWindow<UIGetCollection>();
		win.m_id = id;
		win.m_cb = callback;
		win.ShowWindow ();
	}
	void OnGetBtn(){
		m_body.gameObject.SetActive (false);
		Util.PlaySound ("35GetCollection");
		// Disabling the button keeps a second press from restarting the chain while it plays.
		m_getBtn.isEnabled = false;
		SingletonClass<HudManager>.Instance.ShowMissionBtn ();
		m_popAnim [0].enabled = true;
		m_popAnim [1].enabled = true;
		// EventDelegate.Set replaces any earlier handler, so showing the window again does not
		// stack callbacks.
		EventDelegate.Set (m_popAnim[0].onFinished, delegate {
			m_flyAnim [0].enabled = true;
			m_flyAnim [1].enabled = true;
			
		});
		EventDelegate.Set (m_flyAnim[0].onFinished, delegate {
			Timer.AddDelayFunc (0.5f, GetAnimEnd);
			
		});


	}

	void GetAnimEnd(){
		SingletonClass<HudManager>.Instance.HideMissionBtn ();
		// The collection is granted only once the animation ends, not when the button is pressed.
		SingletonClass<CollectionManager>.Singleton.AddCollection (m_id);
		HideWindow (true);
		// Cleared before it runs, so it runs only once per show and a show from inside it keeps its own.
		Action cb = m_cb;
		m_cb = null;
		if (cb != null)
			cb ();
	}
					
}
