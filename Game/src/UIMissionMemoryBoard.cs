/*
 * Shows one memory page at a time. Each page has an image, a description, a row of building-group
 * icons marked right or wrong, and its rewards. Refresh takes the open memories and checks whether
 * the current page is complete, then draws the page. Clicking a wrong icon closes the popup and
 * opens the building changer for that group. When the change finishes, the choice is saved and
 * uploaded, the mission window reopens on the memory's mission, and completion is checked again. A
 * page that CheckFinish reports as done finishes its castle mission and shows its reward.
 */
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK.Wrapper;

public class UIMissionMemoryBoard
{
	Transform m_trans;
	Transform m_item;

	UITexture m_image;
	UILabel m_desc;
	UILabel m_name;
	UIButton m_leftBtn;
	UIButton m_rightBtn;
	Transform m_finger;

	/// <summary>
	/// Index into m_openData, clamped only by the arrow buttons being disabled at page 0 and at the
	/// last open page.
	/// </summary>
	int m_pageId;
	List<Transform> m_items = new List<Transform>();
	Transform[] m_rewardTrans = new Transform[2];
	CastleMissionManager.Mission m_missionData;
	public List<MemoryMission.Data> m_openData = new List<MemoryMission.Data>();

	public UIMissionMemoryBoard(Transform trans)
	{
		m_trans = trans;
		m_image = trans.FindChild<UITexture> ("Image");
		m_desc = trans.FindChild<UILabel> ("Desc");
		m_name = trans.FindChild<UILabel> ("Name");
		m_item = trans.FindChild ("ItemList/Item");
		m_finger = trans.FindChild ("ItemList/Finger");
		m_leftBtn = trans.FindChild<UIButton> ("LeftBtn");
		m_rightBtn = trans.FindChild<UIButton> ("RightBtn");
		m_rewardTrans [0] = trans.FindChild ("Item1");
		m_rewardTrans [1] = trans.FindChild ("Item2");
		m_item.gameObject.SetActive (false);

		trans.AddChildComponentMouseClick ("LeftBtn", OnLeftBtn);
		trans.AddChildComponentMouseClick ("RightBtn", OnRightBtn);
	}

	public void SetActive(bool active)
	{
		m_trans.gameObject.SetActive (active);
	}

	public void SetMission(CastleMissionManager.Mission mission)
	{
		m_missionData = mission;
		// The page is looked up from the mission's chapter and id, so the board opens on that
		// mission's memory.
		m_pageId = SingletonClass<MemoryMission>.Singleton.GetPageId (mission.chapter, mission.id);
		Refresh ();

		// Runs the memory tutorial once, the first time page 0 is opened, and writes the flag
		// before loading it.
		if(m_pageId==0 && !DB.HasKey("MemoryMissionFtue"))
		{
			DB.SetInt ("MemoryMissionFtue", 1);
			FtueManager.Instance.ClearFtue ();
			GlobalVars.CurStageNum = 10002;
			FtueManager.Instance.LoadStageFtue (FtueType.Map);
		}
	}

	public void Refresh()
	{
		m_openData = SingletonClass<MemoryMission>.Singleton.GetOpenMemories ();
		// CheckFinish runs before IsFinished, so a page completed by the last building change is
		// drawn as finished in this same refresh.
		SingletonClass<MemoryMission>.Singleton.CheckFirstMemoryMission ();

		CheckFinish ();
		var isFinished = SingletonClass<MemoryMission>.Singleton.IsFinished (m_pageId);

		m_leftBtn.isEnabled = true;
		m_rightBtn.isEnabled = true;
		if (m_pageId <= 0)
		{
			m_leftBtn.isEnabled = false;
		}
		if(m_pageId>=m_openData.Count-1)
		{
			m_rightBtn.isEnabled = false;
		}

		var data = m_openData [m_pageId];
		if (isFinished)
		{
			m_desc.text = Util.GetLocalizeReplaceKey("MemoryMissionDescFinish" + data.id);
			m_image.mainTexture = Resources.Load<Texture> ("Image/" + data.image + "Finish");
		} 
		else
		{
			m_desc.text = Util.GetLocalizeReplaceKey("MemoryMissionDesc" + data.id);
			m_image.mainTexture = Resources.Load<Texture> ("Image/" + data.image);
		}
		m_name.text = string.Format (Localization.Get ("MemoryFragment"),data.id);

		// finger ends up as the first item not marked right, or stays at -1 when every item is
		// right, which hides the finger.
		int finger = -1;
		for(int i=0;i<data.memoryGroup.Count;i++)
		{
			// Item objects are pooled and cloned from the hidden template only when a page needs
			// more than exist. They sit 130 units apart on x, so the third item goes at x = 260.
			if (m_items.Count <= i)
			{
				m_items.Add (Util.CopyObject (m_item.gameObject, m_item.parent).transform);
				m_items [i].LocalPositionX (i * 130);
			}
			m_items [i].gameObject.SetActive (true);
			if (!RefreshItem (i, data, isFinished) && finger == -1)
			{
				finger = i;
			}
		}
		for(int i=data.memoryGroup.Count;i<m_items.Count;i++)
		{
			m_items [i].gameObject.SetActive (false);
		}
		if (finger != -1)
		{
			m_finger.gameObject.SetActive (true);
			m_finger.transform.localPosition = m_items [finger].transform.localPosition;
		} 
		else
		{
			m_finger.gameObject.SetActive (false);
		}

		// MemoryRewards is indexed by page here without a range check. The second reward slot
		// shows only when the page has more than one reward.
		var rewards = CustomConfig.MemoryRewards [m_pageId].Items;
		UIGetReward.RefreshItem (m_rewardTrans [0], rewards [0]);
		if (rewards.Count > 1)
		{
			UIGetReward.RefreshItem (m_rewardTrans [1], rewards [1]);
		}
		m_rewardTrans [1].gameObject.SetActive (rewards.Count > 1);
		foreach(var rTrans in m_rewardTrans)
		{
			var fin = rTrans.FindChild ("Finish");
			fin.gameObject.SetActive (isFinished);
		}
	}

	bool RefreshItem(int index,MemoryMission.Data data,bool allFinished)
	{
		bool isRight = false;
		Transform right = m_items [index].FindChild ("Right");
		Transform wrong = m_items [index].FindChild ("Wrong");
		var icon = m_items [index].FindChild<UISprite> ("Icon");
		// GroupSelect holds a zero-based choice, and the +1 puts it on the same scale as correctId
		// and the icon sprite suffix. For example, stored choice 2 becomes 3, giving the sprite
		// name prefix + "3".
		int groupSelect =  SingletonClass<BuildingManager>.Singleton.GroupSelect[(int)data.memoryGroup [index].group] +1;
		var groupData = SingletonClass<BuildingManager>.Singleton.BuildingGroups[(int)data.memoryGroup [index].group];
        icon.spriteName = groupData.buildingIconPref + groupSelect;
		icon.MakePixelPerfect ();
		var btn = m_items [index].GetComponent<UIButton> ();
		btn.normalSprite = icon.spriteName;
		// On page 0, item 1 is always drawn as wrong unless the whole page is finished, even when
		// its selection matches.
		bool testCorrect = m_pageId == 0 && index == 1;
		if (allFinished || (!testCorrect && groupSelect==data.memoryGroup[index].correctId))
		{
			right.gameObject.SetActive (true);
			wrong.gameObject.SetActive (false);
			btn.enabled = false;
			isRight = true;
		}
		else
		{
			right.gameObject.SetActive (false);
			wrong.gameObject.SetActive (true);
			btn.enabled = true;
			// Only wrong items stay clickable. The lambda captures this call's index and data, so
			// a click opens the changer for the right group.
			UIToolkits.AddChildComponentMouseClick (btn.gameObject, () => 
				{
					OnItemClick(index, data);
				});
		}

		return isRight;
	}

	void OnItemClick(int index, MemoryMission.Data data)
	{
		if (GameEnviroment.Instance.EnableGA)
		{
			GA_Wrapper.AddDesignEvent (string.Format ("Memory{0}:GotoChange{1}", data.id, index));
		}
		// The popup is closed before the building changer opens, and ChangeBuildingFinished opens
		// it again afterwards.
		LoginState.Instance.ClosePopUpWindow (true, false);
		var groupData = SingletonClass<BuildingManager>.Singleton.BuildingGroups[(int)data.memoryGroup [index].group];
		UIChangeBuilding.Pop (groupData.buidingComponent, () => 
			{
				ChangeBuildingFinished (index, data);
			});
	}

	void ChangeBuildingFinished(int index, MemoryMission.Data data)
	{
		// Saves the chosen building and uploads user data before reopening the window, so the next
		// Refresh reads the new selection.
		SingletonClass<BuildingManager>.Singleton.SaveData ();
		SingletonClass<UserData>.Singleton.UploadUserData ();
		var win = UIWindowManager.Singleton.GetUIWindow<UIMission> ();
		LoginState.Instance.PopUpWindow (win);
		// OpenMemoryBoard switches to the memory tab and sets the page from the memory's own
		// mission.
		win.OpenMemoryBoard (SingletonClass<CastleMissionManager>.Singleton.GetMission (data.missionChapter, data.missionId));
		CheckFinish ();
		if(GameEnviroment.Instance.EnableGA)
		{
			if (SingletonClass<MemoryMission>.Singleton.IsCorrect (data.id, index))
			{
				GA_Wrapper.AddDesignEvent (string.Format ("Memory{0}:SelCorrect{1}", data.id, index));
			} 
			else
			{
				GA_Wrapper.AddDesignEvent (string.Format ("Memory{0}:SelWrong{1}", data.id, index));
			}
		}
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

	void CheckFinish()
	{
		if (SingletonClass<MemoryMission>.Singleton.CheckFinish (m_pageId))
		{
			var action = new System.Action (() =>
				{
					// The lambda reads m_pageId and m_openData when FinishMission runs it, not
					// when it is created, so the values are those current at that moment.
					UIMissionMissionBoard.finishedMissions.Add(m_openData [m_pageId].missionId);
					// The reward popup is skipped when the page has no entry in MemoryRewards, but
					// the mission id is still added to finishedMissions.
					if(m_pageId>=0 && m_pageId<CustomConfig.MemoryRewards.Length)
					{
						UIGetReward.Show("MemoryPrise-" + Localization.language, 
							CustomConfig.MemoryRewards [m_pageId]);
					}
				});
			SingletonClass<CastleMissionManager>.Singleton.FinishMission (m_openData [m_pageId].missionId, action);
		}
	}
}
