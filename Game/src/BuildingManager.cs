/*
 * Tracks the player's unlocked building groups, unlocked buildings, the building chosen in each
 * group, and groups under a timed build. Each is kept in the local DB and mirrored into
 * LocalUser's server fields. The constructor loads this state and the group table from config.
 * ChangeBuilding and the Unlock/Add methods change only memory, and SaveData writes everything
 * out. SyncDataFromServer only adds server entries the device lacks and never removes local ones.
 * Buildings are keyed as group * 10 + index, so the index must stay 0–9 for the group to be
 * recovered by / 10.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Linq;

public class BuildingManager : SingletonClass<BuildingManager>
{
	/// <summary>
	/// 每个建筑类型选择的建筑物下标
	/// </summary>
	public int[] GroupSelect;
	/// <summary>
	/// 已经解锁的建筑物类型
	/// </summary>
	HashSet<int> m_unlockedBuildingGroups = new HashSet<int>();
	/// <summary>
	/// 已经解锁的建筑物
	/// group * 10 + index
	/// </summary>
	HashSet<int> m_unlockedBuildings = new HashSet<int>();
	public enum PayType
	{
		COIN,
		STAR,
	}
	public class BuildingGroupData
	{
		public int id;
		public int buildingCount;
		public string buildingIconPref;
		public GameRewards.RewardValue pay;
		public Building buidingComponent;
	}
	/// <summary>
	/// 建造中但未成功的建筑
	/// id -> unlockStatus
	/// </summary>
	Dictionary<int, UnlockingBuildingGroup> m_unlockingBuildingGroup;

	public List<BuildingGroupData> BuildingGroups = new List<BuildingGroupData>();

	public BuildingManager()
	{
		// -1 marks a group with no building selected; every slot starts there before saved choices
		// are laid over it.
		GroupSelect = new int[(int)EBuildingGroup.Max];
		for (int i = 0; i < GroupSelect.Length; ++i)
		{
			GroupSelect[i] = -1;
		}
		int[] groupSelect = Util.ParseStringToIntArray(DB.GetString("BuildingGroupSelect"), new string[] { "|" });
		// Copies only as many values as both arrays hold, so a short saved list leaves the
		// remaining slots at -1 and a long one drops its extras.
		for (int i = 0; i < GroupSelect.Length && i < groupSelect.Length; ++i)
		{
			GroupSelect[i] = groupSelect[i];
		}

		int[] groups = DB.GetIntArray("BuildingGroupUnlock");
		for (int i = 0; i < groups.Length; ++i)
		{
			m_unlockedBuildingGroups.Add(groups[i]);
		}
		groups = DB.GetIntArray("BuildingUnlock");
		for (int i = 0; i < groups.Length; ++i)
		{
			m_unlockedBuildings.Add(groups[i]);
		}
		// Without the key an empty map is used; a present but malformed value throws inside
		// _AnalyseBuildingGroupData.
		if (DB.HasKey("BuildingUnlockingBuildingGroup"))
		{
			m_unlockingBuildingGroup = _AnalyseBuildingGroupData(DB.GetString("BuildingUnlockingBuildingGroup"));
		}
		else
		{
			m_unlockingBuildingGroup = new Dictionary<int, UnlockingBuildingGroup>();
		}

		// Each config row is id, building count, icon prefix and an optional reward string; only
		// the reward's first item becomes the price, and rows without one leave pay null, which
		// ChangeBuilding treats as free.
		CapsConfig.LoadConfigFile("BuildingGroup", (values) =>
		{
			BuildingGroupData data = new BuildingGroupData();
			data.id = int.Parse(values[0]);
			data.buildingCount = int.Parse(values[1]);
			data.buildingIconPref = values[2];
			if (values.Length > 3)
			{
				GameRewards gr = CapsConfig.TranslateStrToRewards(values[3]);
				data.pay = gr.Items[0];
			}

			// Rows are kept in file order, and other members look a group up by list position
			// (BuildingGroups[(int)group]), not by the parsed id.
			BuildingGroups.Add(data);
		}, null);
	}

	public void ClearData()
	{
		DB.DeleteKey("BuildingGroupSelect");
		GroupSelect = DB.GetIntArray("BuildingGroupSelect", -1, (int)EBuildingGroup.Max);

		m_unlockedBuildingGroups.Clear();
		DB.DeleteKey("BuildingGroupUnlock");

		m_unlockedBuildings.Clear();
		DB.DeleteKey("BuildingUnlock");

		m_unlockingBuildingGroup.Clear();
		DB.DeleteKey("BuildingUnlockingBuildingGroup");
	}

	/// <summary>
	/// 合并服务器上的建筑数据
	/// </summary>
	/// <param name="isChanged"></param>
	public void SyncDataFromServer(ref bool isChanged)
	{
		// needSave lets SaveData run once at the end; isChanged is only ever set to true, so a
		// caller can accumulate changes across calls.
		bool needSave = false;

		int[] values = Util.StringToIntArray(LocalUser.Current.BuildingGroupUnlock_Server);
		for (int i = 0; values != null && i < values.Length; ++i)
		{
			if (!m_unlockedBuildingGroups.Contains(values[i]))
			{
				m_unlockedBuildingGroups.Add(values[i]);
				needSave = true;
				isChanged = true;
			}
		}

		// Groups are merged first because a server building is taken only when its group (id / 10,
		// e.g. 32 → 3) is already unlocked locally.
		values = Util.StringToIntArray(LocalUser.Current.BuildingUnlock_Server);
		for (int i = 0; values != null && i < values.Length; ++i)
		{
			int group = values[i] / 10;
			if (m_unlockedBuildingGroups.Contains(group) && !m_unlockedBuildings.Contains(values[i]))
			{
				m_unlockedBuildings.Add(values[i]);
				needSave = true;
				isChanged = true;
			}
		}

		// The server array is indexed by group; its choice is adopted only when set (>= 0), the
		// local slot is still unset and the group is unlocked, so a local selection wins.
		values = Util.StringToIntArray(LocalUser.Current.BuildingGroupSelect_Server);
		for (int i = 0; values != null && i < values.Length; ++i)
		{
			if (values[i] >= 0 && GroupSelect[i] < 0 && m_unlockedBuildingGroups.Contains(i))
			{
				GroupSelect[i] = values[i];
				needSave = true;
				isChanged = true;
			}
		}

		if (!string.IsNullOrEmpty(LocalUser.Current.BuildingUnlockingBuildingGroup_Server))
		{
			Dictionary<int, UnlockingBuildingGroup> serverUnlocking = _AnalyseBuildingGroupData(LocalUser.Current.BuildingUnlockingBuildingGroup_Server);
			foreach (var item in serverUnlocking)
			{
				// Server timed builds are skipped for groups already unlocked and for groups
				// already building locally, whose local entry is kept.
				if (!m_unlockedBuildingGroups.Contains(item.Key) && !m_unlockingBuildingGroup.ContainsKey(item.Key))
				{
					m_unlockingBuildingGroup.Add(item.Key, item.Value);
					needSave = true;
					isChanged = true;
				}
			}
		}

		if (needSave)
		{
			SaveData();
		}
	}

	/// <summary>
	/// 选择建造建筑，并更新解锁状态数据
	/// </summary>
	/// <param name="group"></param>
	/// <param name="buildIndex"></param>
	/// <returns>解锁状态是否发生改变</returns>
	public bool ChangeBuilding(EBuildingGroup group, int index)
	{
		bool notEnoughCoin = false;
		return ChangeBuilding(group, index, ref notEnoughCoin);
	}
	public void SaveData()
	{
		DB.SetIntArray("BuildingGroupSelect", GroupSelect);
		LocalUser.Current.BuildingGroupSelect_Server = Util.IntArrayToString(GroupSelect);

		int[] buildingGroupUnlockValues = m_unlockedBuildingGroups.ToArray();
		DB.SetIntArray("BuildingGroupUnlock", buildingGroupUnlockValues);
		LocalUser.Current.BuildingGroupUnlock_Server = Util.IntArrayToString(buildingGroupUnlockValues);

		int[] buildingUnlockValues = m_unlockedBuildings.ToArray();
		DB.SetIntArray("BuildingUnlock", m_unlockedBuildings.ToArray());
		LocalUser.Current.BuildingUnlock_Server = Util.IntArrayToString(buildingUnlockValues);

		SaveUnlokingBuilding();
	}
	/// <summary>
	/// Returns false only when a coin price cannot be paid; otherwise it selects index and returns
	/// true, even if nothing was unlocked. The first building taken in a locked group is unlocked
	/// free along with the group, while a locked building in an unlocked group costs the group's
	/// pay. Nothing is saved here.
	/// </summary>
	public bool ChangeBuilding(EBuildingGroup group, int index, ref bool notEnoughCoin)
	{
		bool isGroupChange = false;
		if (!IsBuildingGroupUnlock(group))
		{
			isGroupChange = true;
		}
		if (!IsBuildingUnlock(group, index))
		{
			if (isGroupChange)
			{
				UnlockBuilding(group, index);
			}
			else
			{
				BuildingGroupData data = BuildingGroups[(int)group];
				if (data.pay != null)
				{
					if (data.pay.Type == GameRewardType.Gold)
					{
						notEnoughCoin = !PaymentManager.GetInstance().ConsumeCoins(data.pay.Value);
					}
					else if (data.pay.Type == GameRewardType.Star)
					{
					}

					if (notEnoughCoin)
					{
						return false;
					}
				}
				UnlockBuilding(group, index);
			}
		}
		if (isGroupChange)
		{
			UnlockBuildingGroup((int)group);
		}

		// The selection is stored for already unlocked buildings too, so picking one just switches
		// the selection.
		GroupSelect[(int)group] = index;
		return true;
	}

	public bool UnlockBuildingGroup(int group)
	{
		if (group < 0 || group >= (int)EBuildingGroup.Max)
		{
			return false;
		}

		m_unlockedBuildingGroups.Add(group);

		if (GameEnviroment.Instance.EnableGA)
		{
			GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Building:Unlock Group", group);
		}

		return true;
	}

	public void UnlockBuilding(EBuildingGroup group, int index)
	{
		BuildingGroupData data = BuildingGroups[(int)group];
		int buildingId = GetBuildingId(group, index);
		m_unlockedBuildings.Add(buildingId);

		if (GameEnviroment.Instance.EnableGA)
		{
			GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Building:Unlocked", buildingId);
		}
	}
	/// <summary>
	/// Group 3, index 2 becomes 32; SyncDataFromServer recovers the group with / 10.
	/// </summary>
	int GetBuildingId(EBuildingGroup group, int index)
	{
		return (int)group * 10 + index;
	}
	public bool IsBuildingUnlock(EBuildingGroup group, int index)
	{
		if (!IsBuildingGroupUnlock(group))
		{
			return false;
		}

		int buildingId = GetBuildingId(group, index);

		return m_unlockedBuildings.Contains(buildingId);
	}
	public bool IsBuildingGroupUnlock(EBuildingGroup group)
	{
		return m_unlockedBuildingGroups.Contains((int)group);
	}

	/// <summary>
	/// 是否建造中未成功
	/// </summary>
	/// <param name="group"></param>
	/// <returns></returns>
	public bool IsUnlocking(EBuildingGroup group)
	{
		return m_unlockingBuildingGroup.ContainsKey((int)group);
	}

	/// <summary>
	/// The group must be in the unlocking map (see IsUnlocking) or the indexer throws. Seconds are
	/// truncated: 2500 ms left gives 2, and the result goes negative after the end tick.
	/// </summary>
	public int GetUnlokingRestTime(EBuildingGroup group)
	{
		UnlockingBuildingGroup data = m_unlockingBuildingGroup[(int)group];
		int restTicks = data.endTick - Environment.TickCount;
		return restTicks / 1000;
	}
	/// <summary>
	/// A group already building keeps its existing entry, though the analytics event is still sent.
	/// </summary>
	public void AddUnlockingBuildingGroup(int groupId, int chapter, int missionId, int cd)
	{
		DateTime now = Util.Now();
		UnlockingBuildingGroup status = new UnlockingBuildingGroup(chapter, missionId, now.AddSeconds(cd));

		if (GameEnviroment.Instance.EnableGA)
		{
			GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Building:Unlocking", (float)groupId);
		}

		if (!m_unlockingBuildingGroup.ContainsKey(groupId))
		{
			m_unlockingBuildingGroup.Add(groupId, status);
		}
	}
	public UnlockingBuildingGroup GetUnlockingBuildingGroup(EBuildingGroup group)
	{
		if (m_unlockingBuildingGroup.ContainsKey((int)group))
		{
			return m_unlockingBuildingGroup[(int)group];
		}
		return null;
	}

	/// <summary>
	/// endTime is the wall-clock finish; endTick turns it into Environment.TickCount milliseconds
	/// when the object is built, e.g. 90 s left at TickCount 5000 gives 95000.
	/// </summary>
	public class UnlockingBuildingGroup
	{
		public int chapter;
		public int missionId;
		public DateTime endTime;
		public int endTick;
		public UnlockingBuildingGroup(int chapter, int missionId, DateTime endTime)
		{
			this.chapter = chapter;
			this.missionId = missionId;
			this.endTime = endTime;

			TimeSpan ts = endTime - Util.Now();
			endTick = Environment.TickCount + (int)ts.TotalMilliseconds;
		}
	}

	public void SaveUnlokingBuilding()
	{
		if (m_unlockingBuildingGroup.Count == 0)
		{
			DB.DeleteKey("BuildingUnlockingBuildingGroup");
			return;
		}
		bool first = true;
		StringBuilder sb = new StringBuilder();
		// Each entry is written as key,chapter,missionId,endTime and entries are joined with '|',
		// the format _AnalyseBuildingGroupData splits on.
		foreach (var item in m_unlockingBuildingGroup)
		{
			if (!first)
			{
				sb.Append('|');
			}
			else
			{
				first = false;
			}
			sb.Append(item.Key);
			sb.Append(',');
			sb.Append(item.Value.chapter);
			sb.Append(',');
			sb.Append(item.Value.missionId);
			sb.Append(',');
			// The round-trip format reads the same under every culture; _AnalyseBuildingGroupData
			// still reads entries saved before in the device's own format.
			sb.Append(item.Value.endTime.ToString("o", CultureInfo.InvariantCulture));
		}
		LocalUser.Current.BuildingUnlockingBuildingGroup_Server = sb.ToString();
		DB.SetString("BuildingUnlockingBuildingGroup", LocalUser.Current.BuildingUnlockingBuildingGroup_Server);
	}

	/// <summary>
	/// Completes the first timed build matching chapter and mission, then stops; the break right
	/// after Remove matters, since continuing to enumerate a Dictionary after changing it throws.
	/// </summary>
	public void FinishUnlockingBuilding(int chapterId, int missionId)
	{
		foreach (var item in m_unlockingBuildingGroup)
		{
			if (item.Value.chapter == chapterId && item.Value.missionId == missionId)
			{
				Building building = BuildingGroups[item.Key].buidingComponent;

				// Unlocks the group and its first building, as the untimed unlock does, and selects it.
				ChangeBuilding((EBuildingGroup)item.Key, 0);
				BuildingGroups[item.Key].buidingComponent.Unlock();

				m_unlockingBuildingGroup.Remove(item.Key);
				SaveData();

				if (building.buildAnim != null)
				{
					UnityEngine.Object.Destroy(building.buildAnim.gameObject);
					building.buildAnim = null;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Each entry needs four comma fields with integers in the first three; int.Parse, or Add on a
	/// duplicate key, throws on bad input. Every status goes through the constructor, so its
	/// endTick counts from the current time.
	/// </summary>
	private Dictionary<int, UnlockingBuildingGroup> _AnalyseBuildingGroupData(string str)
	{
		Dictionary<int, UnlockingBuildingGroup> data = new Dictionary<int, UnlockingBuildingGroup>();
		string[] entries = str.Split('|');
		for (int i = 0; i < entries.Length; ++i)
		{
			string[] fields = entries[i].Split(',');
			int key = int.Parse(fields[0]);
			int chapter = int.Parse(fields[1]);
			int missionId = int.Parse(fields[2]);
			DateTime endTime;
			// The invariant round-trip form is tried first; only if it fails does DateTime.Parse
			// read the value under the device's current culture.
			if (!DateTime.TryParseExact(fields[3], "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out endTime))
			{
				endTime = DateTime.Parse(fields[3]);
			}
			UnlockingBuildingGroup value = new UnlockingBuildingGroup(
				chapter,
				missionId,
				endTime);

			data.Add(key, value);
		}
		return data;
	}
}
