/*
 * Shows a seven-day reward calendar and lets the player claim the current day's reward. OnCreate
 * builds the seven day boards and reads the reward table from the "DailyRewards" text file.
 * Refresh and OnOk both ask LocalUser.Current.CanGetDailyReward for the day count and reduce it
 * modulo 7 to pick a board. Claiming plays the fly-reward animation and records the claimed day
 * and date both locally and in DB. It then uploads user data, and the popup closes when the
 * animation finishes.
 */
using UnityEngine;

public class UIDailyRewards : UIWindow
{
	UILabel m_okBtnLabel;
	UIButton m_okBtn;
	UISprite m_bg;
	/// <summary>
	/// One parsed row of the reward table. The day field holds the one-based day number from the
	/// file's first column.
	/// </summary>
	struct RewardData
	{
		public int day;
		public GameRewards Rewards;
	}

	/// <summary>
	/// Indexed by day-1, so it relies on the file listing days 1 to 7.
	/// </summary>
	private RewardData[] m_dailyRewards = new RewardData[7];
	private Transform[] m_dailyRewardsTrans = new Transform[7];
	/// <summary>
	/// Outline colour for each day label, indexed by day-1 in RefreshDay and converted with
	/// NGUIMath.HexToColor.
	/// </summary>
	private readonly uint[] DAY_COLOR = new uint[]{0xB86AFEFF,0xFF89C9FF,0xF1B70DFF,0xFF6565FF,0x1BBE25FF,0x29B9F8FF,0xB86AFEFF};

	public override void OnCreate()
	{
		base.OnCreate();

		m_okBtn = GetChildComponent<UIButton>("OKBtn");
		m_bg = GetChildComponent<UISprite>("BG1");

		m_dailyRewardsTrans[0] = GetChildComponent<Transform>("DayBoard1");
		m_dailyRewardsTrans[6] = GetChildComponent<Transform>("DayBoard7");

		// Only boards 1 and 7 exist in the prefab. Boards 2 to 6 are cloned from board 1, placed
		// at the matching DayBoardTag marker and named so they fit the same lookup scheme.
		for(int i = 1; i < 6; i++)
		{
			GameObject dayBoard = Object.Instantiate(m_dailyRewardsTrans[0].gameObject);
			dayBoard.transform.parent = m_dailyRewardsTrans[0].parent;
			var boardTagTrans = GetChildComponent<Transform>("DayBoardTag" + (i+1));
			dayBoard.transform.localPosition = boardTagTrans.localPosition;
			dayBoard.transform.localScale = Vector3.one;
			dayBoard.name = "DayBoard" + (i+1);
			m_dailyRewardsTrans[i] = dayBoard.transform;
		}

		m_okBtnLabel = GetChildComponent<UILabel>("OKText");
		AddChildComponentMouseClick("OKBtn", OnOk);

		string text = ResourceManager.Singleton.LoadTextFile("DailyRewards");
		if(text != string.Empty)
		{
			System.IO.StringReader reader = new System.IO.StringReader(text);
			string line = reader.ReadLine();
			while(line != null)
			{
				// Lines starting with "//" and empty lines are skipped. Any other line is split on
				// tabs and spaces, and empty pieces are dropped.
				if(line.StartsWith("//"))
				{
					line = reader.ReadLine();
					continue;
				}
				else if(string.IsNullOrEmpty(line))
				{
					line = reader.ReadLine();
					continue;
				}
				string[] columns = line.Split(new string[]{"	", " "}, System.StringSplitOptions.RemoveEmptyEntries);
				if(columns.Length > 0)
				{
					RewardData data;
					data = new RewardData();
					int dayNumber = System.Convert.ToInt32(columns[0]);
					data.day = dayNumber;
					// The second column is a reward string turned into a GameRewards object. Only
					// Items[0] is displayed later.
					data.Rewards = CapsConfig.TranslateStrToRewards(columns[1]);
					// A day outside 1 to 7 throws here, and a line with a single column fails on
					// columns[1].
					m_dailyRewards[dayNumber-1] = data;
				}
				line = reader.ReadLine();
			}
			reader.Close();
		}
	}

	/// <summary>
	/// The back key runs the same claim path as the OK button.
	/// </summary>
	public override void OnBackKey()
	{
		OnOk();
	}

	/// <summary>
	/// Shows the reward side of a board. Only Gold and Item reward types change the icon and count.
	/// Gold shows the "Coin" icon, a plain count and the light. Item uses the item id as sprite
	/// name and an "X" prefix, with the light hidden.
	/// </summary>
	public void RefreshReward(Transform trans,GameRewards.RewardValue rewardvalue,bool check)
	{
		trans.Find("Reward").gameObject.SetActive(true);
		var countLabel = trans.FindChild<UILabel>("Reward/CountLabel");
		var rewardIcon = trans.FindChild<UISprite>("Reward/RewardIcon");
		var boardImg = trans.FindChild<UISprite>("BoardImg");
		var checkImg = trans.Find("Reward/Checked");
		var lightImg = trans.Find("Reward/Light");
		var dayTxt = trans.FindChild<UILabel>("DayTxt");

		checkImg.gameObject.SetActive(check);
		dayTxt.gameObject.SetActive(false);
		boardImg.spriteName = "DailyRewardItemBg";

		if (rewardvalue.Type == GameRewardType.Gold)
		{
			rewardIcon.spriteName = "Coin";
			countLabel.text = rewardvalue.Value.ToString();
			lightImg.gameObject.SetActive(true);
		}

		if (rewardvalue.Type == GameRewardType.Item)
		{
			rewardIcon.spriteName = rewardvalue.ItemId.ToString();
			countLabel.text = "X" + rewardvalue.Value;
			lightImg.gameObject.SetActive(false);
		}

		rewardIcon.MakePixelPerfect();
	}

	/// <summary>
	/// Shows the unclaimed side of a board: a day-numbered background, the localized day text and
	/// that day's outline colour.
	/// </summary>
	private void RefreshDay(Transform trans,int day)
	{
		trans.Find("Reward").gameObject.SetActive(false);
		var boardImg = trans.FindChild<UISprite>("BoardImg");
		var dayTxt = trans.FindChild<UILabel>("DayTxt");
		boardImg.spriteName = "DailyRewardDay" + day;
		dayTxt.gameObject.SetActive(true);
		dayTxt.text = string.Format(Localization.Get("UIDailyRewardDay"), day);
        dayTxt.effectColor = NGUIMath.HexToColor(DAY_COLOR[day-1]);
	}

	void Refresh()
	{
		int day = 0;
		bool can = LocalUser.Current.CanGetDailyReward(out day);
		// Boards with index below the day count are shown as claimed. For a count of 3, boards 0
		// to 2 show checked rewards and 3 to 6 show days 4 to 7. A count of 7 wraps to 0, so every
		// board shows its day.
		day = day % 7;

		for(int i = 0; i < 7; i++)
		{
			if(i < day)
			{
				RefreshReward(m_dailyRewardsTrans[i],m_dailyRewards[i].Rewards.Items[0],true);				
			}
			else
			{
				RefreshDay(m_dailyRewardsTrans[i],i+1);
			}
		}
	}


	public override void OnShow()
	{
		base.OnShow();
        SingletonClass<HudManager>.Instance.ShowRes();
		MapGlobal.Blur(true);
		Refresh();
		m_okBtn.isEnabled = true;
	}

	public override void OnHide()
	{
		base.OnHide();
		MapGlobal.Blur(false);
	}

	void OnOk()
	{
		// Claiming needs internet unless offline mode is on. Otherwise a notice is shown and
		// nothing else happens.
		if (Application.internetReachability == NetworkReachability.NotReachable && !GameEnviroment.Instance.OffLineMode)
		{
			InGameNoticeManager.Instance.AddNotice(Localization.Get("NoticeNeedInternet"), 1.5f);
			return;
		}

		int day = 0;
		bool canClaim = LocalUser.Current.CanGetDailyReward(out day);
		int index = day % 7;
		if(canClaim)
		{
			RefreshReward(m_dailyRewardsTrans[index],m_dailyRewards[index].Rewards.Items[0],false);
			SingletonClass<HudManager>.Instance.SubmitRewards("DailyRewards","Day"+(index+1));
            // The popup is closed by the animation's completion callback, not directly, so the fly
            // animation can finish first.
            SingletonClass<HudManager>.Instance.PlayFlyRewards(m_dailyRewards[index].Rewards, m_dailyRewardsTrans[index], delegate { BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false); }, 0.6f);
			LocalUser.Current.DailyRewardedDay = day;
			DB.SetInt("DailyRewardedDay", LocalUser.Current.DailyRewardedDay);
			System.DateTime today = GameEnviroment.Instance.OffLineMode ? GlobalVars.TimeNow : GlobalVars.ServerTime;
			// Stores the claim date as a two-digit-year YYMMDD integer (year%100*10000 + month*100
			// + day). The server time is used unless the game is in offline mode.
			LocalUser.Current.DailyGetRewardDay = today.Year % 100 * 10000 + today.Month * 100 + today.Day;
			DB.SetInt("DailyGetRewardDay", LocalUser.Current.DailyGetRewardDay);
			CloudLoginManager.Instance.UploadUserData(null, null);
			// Disabling OK keeps a second tap from claiming again while the popup is still waiting
			// for the animation to close it.
			m_okBtn.isEnabled = false;
		}
		else
		{
			// With nothing to claim, OK just closes the popup.
			BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false);
		}
	}
}
