/*
 * Debug window whose buttons act on game systems directly: playing or jumping to a stage, adding
 * stars or coins, clearing local or server data, uploading, starting a story, advancing a chapter,
 * unlocking a building group and showing a collection reward. Numeric fields are read with
 * int.Parse, so non-numeric input throws. A static log list, filled through Log from anywhere, is
 * paged with next and previous buttons via RefreshLog.
 */
using System.Collections.Generic;

using UnityEngine;

public class UITest : UINarrowWindow
{
	/// <summary>
	/// Static, so entries added through Log outlive any window instance and can arrive before the
	/// window exists.
	/// </summary>
	static List<string> logs = new List<string>();
	UIInput m_levelInput;
	UIInput m_storyInput;
	UIInput m_buildingInput;
	UIInput m_collectionInput;

	UILabel m_curLog;
	UILabel m_totalLog;
	UILabel m_log;

	UIToggle m_missionTest;

	int m_logId = 0;

	public override void OnCreate()
	{
		base.OnCreate();

		m_levelInput = GetChildComponent<UIInput>("LevelInput");
		m_storyInput = GetChildComponent<UIInput>("StortyInput");
		m_buildingInput = GetChildComponent<UIInput>("BuildingInput");
		m_collectionInput = GetChildComponent<UIInput>("CollectionInput");

		m_totalLog = GetChildComponent<UILabel>("LogBoard/TotalLog");
		m_curLog = GetChildComponent<UILabel>("LogBoard/CurLog");
		m_log = GetChildComponent<UILabel>("LogBoard/LogText");

		AddChildComponentMouseClick("TestPlayBtn", OnTestPlayBtn);
		AddChildComponentMouseClick("TestJumpBtn", OnTestJumpBtn);
		AddChildComponentMouseClick("TestAddStarBtn", OnTestAddStarBtn);
		AddChildComponentMouseClick("TestAddStar10Btn", OnTestAddStar10Btn);
		AddChildComponentMouseClick("TestClearLocalDataBtn", OnTestClearLocalDataBtn);
		AddChildComponentMouseClick("TestClearServerDataBtn", OnTestClearServerDataBtn);
		AddChildComponentMouseClick("TestSyncServerDataBtn", OnTestSyncServerDataBtn);
		AddChildComponentMouseClick("TestStoryBtn", OnTestStoryBtn);
		AddChildComponentMouseClick("JumpChapterBtn", OnJumpChapterBtn);
		AddChildComponentMouseClick("TestUnlockBuildingBtn", OnTestUnlockBuildingBtn);
		AddChildComponentMouseClick("TestAddCoinBtn", OnTestAddCoinBtn);

		AddChildComponentMouseClick("NextLogBtn", OnNextLogBtn);
		AddChildComponentMouseClick("PrevLogBtn", OnPrevLogBtn);

		AddChildComponentMouseClick("GetCollectionBtn", OnGetCollectionBtn);

		AddChildComponentMouseClick("CancelBtn", ()=>
		{
			HideWindow();
		});

		m_missionTest = GetChildComponent<UIToggle>("TreeTest");
		EventDelegate.Set(m_missionTest.onChange, ()=>{
			SingletonClass<StoryManager>.Singleton.FastStory = m_missionTest.value;
		});

		RefreshLog();
	}

	void OnTestPlayBtn()
	{
		GlobalVars.CurStageNum = int.Parse(m_levelInput.value);
		GlobalVars.CurStageData = StageData.LoadStageData(GlobalVars.CurStageNum);

		HideWindow();
		LoginStateImpl.Instance.GotoGame();
	}

	void OnTestJumpBtn()
	{
		int curStageNum = int.Parse(m_levelInput.value);;

		// Every stage before the entered one is marked finished and the entered one becomes the
		// last available: 12 gives 11 finished and 12 available.
		LocalUser.Current.FinishedStageCount = curStageNum - 1;
		DB.SetInt("FinishedStageCount", LocalUser.Current.FinishedStageCount);

		LocalUser.Current.StageAvailableCount = curStageNum;
		DB.SetInt("StageAvailableCount", LocalUser.Current.StageAvailableCount);

		HudManager.Instance.RefreshMenu();
	}

	void OnTestAddStarBtn()
	{
		SingletonClass<UserData>.Singleton.Star++;
		HudManager.Instance.RefreshMenu();
	}

	void OnTestAddStar10Btn()
	{
		SingletonClass<UserData>.Singleton.Star += 10;
		HudManager.Instance.RefreshMenu();
	}

	void OnTestClearLocalDataBtn()
	{
		// Deletes every PlayerPrefs key; values already loaded into memory are not reset by this
		// call.
		PlayerPrefs.DeleteAll();
	}

	void OnTestClearServerDataBtn()
	{
		HideWindow();
		Util.ClearServerDataAlert();
	}

	void OnTestSyncServerDataBtn()
	{
		// Fast story is switched off in both the manager and the toggle before uploading.
		SingletonClass<StoryManager>.Singleton.FastStory = false;
		m_missionTest.value = false;

		SingletonClass<UserData>.Singleton.UploadUserData();
	}

	void OnTestStoryBtn()
	{
		HideWindow();
		if (!string.IsNullOrEmpty(m_storyInput.value))
		{
			SingletonClass<StoryManager>.Singleton.StartStory(m_storyInput.value);
		}
	}

	void OnTestAddCoinBtn()
	{
		PaymentManager.GetInstance().AddCoins(10000);
		HudManager.Instance.RefreshMenu();
	}

	void OnJumpChapterBtn()
	{
		CastleMissionManager.Singleton.NextChapter();
		CastleMissionManager.Singleton.SaveData();

		UIMission missionWindow = UIWindowManager.Singleton.GetUIWindow<UIMission>();
		// Popups are closed only when the mission window is visible, but the window is destroyed
		// in either case.
		if (UIWindowManager.Singleton.IsVisible<UIMission>())
		{
			CastleApplication.Singleton.mCurGameState.CloseAllPopUpWindow();
			HudManager.Instance.ShowMapItems();
		}
		UIWindowManager.Singleton.DestroyWindow(missionWindow);
	}

	void OnTestUnlockBuildingBtn()
	{
		int index = int.Parse(m_buildingInput.value);
		// Only a valid group number is used, and index 0 is the group's first building, unlocked
		// free when the group is locked. ChangeBuilding returns false only on a failed coin
		// payment, in which case the component unlock and save are skipped.
		if (index >=0 && index < (int)EBuildingGroup.Max)
		{
			EBuildingGroup group = (EBuildingGroup)index;
			bool notEnoughCoin = false;
			bool isChange = BuildingManager.Singleton.ChangeBuilding(group, 0, ref notEnoughCoin);
			if (isChange)
			{
				BuildingManager.Singleton.BuildingGroups[(int)group].buidingComponent.Unlock();
				BuildingManager.Singleton.SaveData();
			}
		}
	}

	public static void Log(string log)
	{
		logs.Add(log);
	}

	void RefreshLog()
	{
		// Clamps the page into range; with no logs the id drops to -1 and then to 0, and the label
		// shows an empty string.
		if (m_logId >= logs.Count)
		{
			m_logId = logs.Count - 1;
		}
		if (m_logId < 0)
		{
			m_logId = 0;
		}

		m_totalLog.text = "Total Log:" + logs.Count;
		m_curLog.text = "Cur Id:" + m_logId;

		if (m_logId >= 0 && m_logId < logs.Count)
		{
			m_log.text = logs[m_logId];
		}
		else
		{
			m_log.text = string.Empty;
		}
	}

	void OnNextLogBtn()
	{
		m_logId++;
		RefreshLog();
	}

	void OnPrevLogBtn()
	{
		m_logId--;
		RefreshLog();
	}
	
	void OnGetCollectionBtn()
	{
		HideWindow();
		UIGetCollection.Show(int.Parse(m_collectionInput.value), null);
	}
}
