/*
 * Shows a row of reward items under a title sprite and flies them to the HUD when closed. Show
 * stores the title and rewards on the shared window and pops it up through LoginState. OnShow
 * clones a hidden template once per reward, centres the row and staggers each copy's particles.
 * Closing hides the body and hands the clones to HudManager.PlayFlyRewards; half a second after
 * that finishes, the mission window pops up. The clones are destroyed once the hide effect is
 * over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class UIGetReward : UIWindow
{
	Transform m_item;
	Transform m_starL;
	Transform m_starR;
	UISprite m_titleSprite;
	Transform m_body;

	GameRewards m_rewards;
	string m_titleSpriteName;

	/// <summary>
	/// Clones are made in OnShow and destroyed and cleared in OnHideEffectPlayOver.
	/// </summary>
	List<GameObject> m_items = new List<GameObject> ();

	/// <summary>
	/// Makes a second close while the items fly do nothing; it is reset on each show.
	/// </summary>
	bool m_flying=false;
	public UIGetReward ()
	{
	}
	public override void OnCreate ()
	{
		base.OnCreate ();
		m_titleSprite = GetChildComponent <UISprite>("Title");
		m_starL = GetChildComponent<Transform>("StarL");
		m_starR = GetChildComponent<Transform>("StarR");
		m_body = GetChildComponent<Transform> ("Body");
		m_item = GetChildComponent<Transform> ("Body/Items/Item");
		AddChildComponentMouseClick ("CloseBtn", OnBackKey);
		// The template stays hidden, and only its copies are shown.
		m_item.gameObject.SetActive (false);
		UISprite sp = GetChildComponent<UISprite> ("DarkSide");
		sp.width = CastleApplication.Singleton.Width+200;
		sp = GetChildComponent<UISprite> ("DarkFrame-T");
		sp.width = CastleApplication.Singleton.Width+200;
		sp = GetChildComponent<UISprite> ("DarkFrame-B");
		sp.width = CastleApplication.Singleton.Width+200;


	}
	
	public override void OnShow ()
	{
		base.OnShow ();
		m_body.gameObject.SetActive (true);
		m_flying = false;
		SingletonClass<HudManager>.Instance.ShowRes ();
		SingletonClass<HudManager>.Instance.ShowStageBtn ();
		m_titleSprite.spriteName = m_titleSpriteName;
		m_titleSprite.MakePixelPerfect ();
		// The stars sit at the title's two edges, using the width that MakePixelPerfect has just
		// set.
		m_starL.transform.localPosition = new Vector3 (-m_titleSprite.width/2,0);
		m_starR.transform.localPosition = new Vector3 (m_titleSprite.width/2,0);
		int width = 110;
		int x = 0;
		// Centres the row with spacing 110. With 4 items, x = -3*110/2 = -165, placing them at
		// -165, -55, 55 and 165. With 3 items, x = -1*110, placing them at -110, 0 and 110.
		if (m_rewards.Items.Count % 2 == 0) {
			x = - (m_rewards.Items.Count-1) * width / 2 ;
		} else {
			x = -(m_rewards.Items.Count - 1)/2 * width;
		}

		for (int i = 0; i < m_rewards.Items.Count; ++i) {
			GameObject go = Util.CopyObject (m_item.gameObject, m_item.parent);
			go.SetActive (true);
			go.transform.localPosition = new Vector3 (x + width * i, 0);
			RefreshItem (go.transform, m_rewards.Items [i]);
			ParticleSystem particle = go.transform.FindChild<ParticleSystem> ("Particle");
			var main = particle.main;
			// Each item's particles start 0.2 s after the previous one, so the third item starts
			// at 0.4 s.
			main.startDelay = 0.2f * i;
			m_items.Add (go);
		}


	}

	public static void RefreshItem (Transform trans, GameRewards.RewardValue reward)
	{
		UISprite itemIcon = trans.FindChild<UISprite>("Icon");
		// Gold uses the coin icon; any other reward uses the sprite named by its item id.
		if (reward.Type == GameRewardType.Gold) {
			itemIcon.spriteName = "ItemCoin";
		} else {
			itemIcon.spriteName = reward.ItemId.ToString();
		}
		UILabel itemNum = trans.FindChild<UILabel>("Num");
		// The count label is shown only when the value is above 1.
		itemNum.gameObject.SetActive (reward.Value > 1);
		itemNum.text = reward.Value.ToString ();

	}
	public override void OnHideEffectPlayOver ()
	{
		base.OnHideEffectPlayOver ();
		SingletonClass<HudManager>.Instance.RefreshMenu ();


		for (int i = 0; i < m_items.Count; ++i) {
			GameObject.Destroy (m_items [i]);
		}
		m_items.Clear ();
	}

	public static void Show (string titleSprite,GameRewards rewards)
	{
		UIGetReward win = UIWindowManager.Singleton.GetUIWindow<UIGetReward>();
		win.m_rewards = rewards;
		win.m_titleSpriteName = titleSprite;
		LoginState.Instance.PopUpWindow (win);
		
	}

	public override void OnBackKey ()
	{
		if (m_flying) {
			return;
		}
		m_flying = true;
		// Passes the clone transforms to the HUD, which flies them from their current places.
		Transform[] flyItems = new Transform[m_items.Count];
		for (int i = 0; i < flyItems.Length; i++) {
			flyItems [i] = m_items [i].transform;
		}
		m_body.gameObject.SetActive (false);
		SingletonClass<HudManager>.Instance.PlayFlyRewards (m_rewards, flyItems, delegate {
			Timer.AddDelayFunc(0.5f,delegate {
				CastleApplication.Singleton.mCurGameState.PopUpWindow (UIWindowManager.Singleton.GetUIWindow<UIMission>());
			});
		}, 0.6f);
	}
}
