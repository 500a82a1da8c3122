/*
 * Counts player actions per named counter and sends an analytics event when a count lands exactly
 * on a registered threshold. Counters are registered through AddType and TypeData.AddData.
 * FinishInit then restores saved counts, unique flags and today's daily record from DB, and
 * creates the SDK wrapper. After that, the count-changing calls and the timers move counts, and
 * TypeData.CheckCount sends events. Daily counters reset on a day change, which is detected at
 * start-up, on resume and by a per-frame countdown to midnight.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using com.adjust.sdk;

public class AdjustManager : SingletonClass<AdjustManager> {
	public interface IAdjust
	{
		void TrackEvent(string id);
		void TrackRevenue(string id, float revenue, string currency);
		void OnPause();
		void OnResume();
	}
	
	public enum Type	{
		Daily,
		Repeat,
		Unique,
		Level
	}
	
	/// <summary>
	/// The revenue constructor also sets isRevenue, which makes _TrackEvent send the event as
	/// revenue.
	/// </summary>
	public class EventData {
		public string id;
		public bool isRevenue;
		public float revenue;
		public string currency;
		
		public EventData(string id){
			this.id = id;
		}
		
		public EventData(string id, float revenue, string currency){
			this.id = id;
			this.revenue = revenue;
			this.currency = currency;
			this.isRevenue = true;
		}
	}
	
	public class TypeData {
		/// <summary>
		/// Maps a threshold count to its event. CheckCount fires only on an exact key match, so
		/// jumping over a key sends nothing: SetCount from 4 to 6 with a key of 5 fires no event.
		/// </summary>
		private Dictionary<int, EventData> m_data = new Dictionary<int, EventData>();
		
		public Type type;
		public int count;
		
		public TypeData(Type type) {
			this.type = type;
		}
		
		public void AddData(int value, string id)
		{
			m_data.Add(value, new EventData(id));
		}
		
		public void AddData(int value, string id, float revenue, string currency)
		{
			m_data.Add(value, new EventData(id, revenue, currency));
		}
		
		/// <summary>
		/// Level counts are not saved here, and SaveCount skips them too, so they live only in
		/// memory.
		/// </summary>
		public void SetCount(int value){
			count = value;
			CheckCount();
			if(type != Type.Level){
				SingletonClass<AdjustManager>.Singleton.SaveCount();
			}
		}

		public void CheckCount()
		{
			if(m_data.ContainsKey(count)){
				SingletonClass<AdjustManager>.Singleton.TrackEvent(this, m_data[count]);
			}
		}
		
		public void AddCount(){
			SetCount(count + 1);
		}
	}
	
	private class TimeStruct {
		public float time;
		public string type;
	}
	
	private Dictionary<string, TypeData> m_data;
	private List<TimeStruct> m_times;
	/// <summary>
	/// Holds both bare counter names from AddCountDaily and "name|date|count" flags from
	/// SetCountDaily, and it is emptied at each day change.
	/// </summary>
	private HashSet<string> m_dailyRecord; 
    /// <summary>
    /// Entries are "token|count", one for each Unique event already sent.
    /// </summary>
    private HashSet<string> m_uniqueData;
	
	private IAdjust sdk;
	
	private float todayRestTime;
	
	private bool m_enable;
	
	private DateTime Now(){
		return DateTime.Now;
	}

	public void SetEnable()
	{
        if(!m_enable){
			// The collections are created only on the first call, so calling SetEnable again keeps
			// the registered counters.
			m_data = new Dictionary<string, TypeData>();
			m_times = new List<TimeStruct>();
		    m_dailyRecord = new HashSet<string>();
			m_uniqueData = new HashSet<string>();
		}
        m_enable = true;
	}
	
	public TypeData AddType(string name, Type type)
	{
		if(!m_enable){
			return null;
		}
		TypeData data = new TypeData(type);
		m_data.Add(name, data);
		return data;
	}

	public void FinishInit()
	{
		if(!m_enable){
			return;
		}
		string[] entries;
		if(DB.HasKey("AdjustCount")){
			// Saved as "name|count" pairs joined by commas, the format SaveCount writes.
			entries = DB.GetString("AdjustCount").Split(',');
			for(int i = 0; i < entries.Length; ++i){
				string[] nameAndCount = entries[i].Split('|');
			    m_data[nameAndCount[0]].count = int.Parse(nameAndCount[1]);
			}
		}
		
		if(DB.HasKey("AdjustUniqueData")){
			entries = DB.GetString("AdjustUniqueData").Split(',');
			for(int i = 0; i < entries.Length; ++i){
			    m_uniqueData.Add(entries[i]);
			}
		}
		
		// The daily record is restored only if the saved date string equals today's. Both use the
		// current culture's short-date format. On another day the daily counts reset.
		string date = DB.GetString("AdjustDailyDate");
		if(!string.IsNullOrEmpty(date)){
			string now = Now().ToShortDateString();
			if(now == date && DB.HasKey("AdjustDailyRecord")){
				entries = DB.GetString("AdjustDailyRecord").Split(',');
			    for(int i = 0; i < entries.Length; ++i){
			        m_dailyRecord.Add(entries[i]);
			    }
			}
			else if(now != date){
				// Reached only on a different day; a stored date for today with no saved record
				// changes nothing.
				ClearLastDayData();
			}
		}
		else{
			ClearLastDayData();
		}
		
		// Created last, after counts are restored. Every event path dereferences sdk, so nothing
		// may fire before this point.
		sdk = new AdjustAndroid();
		RefreshTodayRestTime();
	}
	
	private void ClearLastDayData()
	{
		// Stamping today lets a restart on the same day keep the daily counts.
		DB.SetString("AdjustDailyDate", Now().ToShortDateString());
		DB.DeleteKey("AdjustDailyRecord");
		m_dailyRecord.Clear();
		
		bool dirty = false;
		foreach(KeyValuePair<string, TypeData> pair in m_data){
			if(pair.Value.type == Type.Daily){
				pair.Value.count = 0;
				dirty = true;
			}
		}
		
		if(dirty){
			SaveCount();
		}
	}
	
	private void SaveCount()
	{
		StringBuilder sb = new StringBuilder();
		bool first = true;
		foreach(KeyValuePair<string, TypeData> pair in m_data){
			if(pair.Value.type == Type.Level){
				continue;
			}
			
			if(first){
				first = false;
			}
			else {
				sb.Append(',');
			}
			
			sb.Append(pair.Key);
			sb.Append('|');
			sb.Append(pair.Value.count);
		}
		DB.SetString("AdjustCount", sb.ToString());
	}
	
	private void SaveDailyRecord()
	{
		StringBuilder sb = new StringBuilder();
		bool first = true;
		foreach(var record in m_dailyRecord){
			if(first){
				first = false;
			}
			else {
				sb.Append(',');
			}
			sb.Append(record);
		}
		DB.SetString("AdjustDailyRecord", sb.ToString());
		
		// ClearLastDayData stamps the day; this only covers a record saved before any stamp.
		if(!DB.HasKey("AdjustDailyDate"))
		{
			DB.SetString("AdjustDailyDate", Now().ToShortDateString());
		}
	}
	
	private void SaveUniqueData()
	{
		bool first = true;
		StringBuilder sb = new StringBuilder();
		foreach(var record in m_uniqueData){
			if(first){
				first = false;
			}
			else {
				sb.Append(',');
			}
			sb.Append(record);
		}
		DB.SetString("AdjustUniqueData", sb.ToString());
	}
	
	public void Update()
	{
		if(!m_enable){
			return;
		}
		
		float dt = Time.deltaTime;
		if(m_times.Count > 0){
			for(int i = 0; i < m_times.Count; ++i){
				TimeStruct timer = m_times[i];
				timer.time += dt;
				// Truncation example: 1199.98 plus a 0.03 frame gives 1200.01, so sec becomes
				// 1200, count moves and a key of 1200 fires. Later frames in that second leave
				// count unchanged, so the event fires once.
				int sec = (int)timer.time;
				TypeData data = m_data[timer.type];
				if(data.count != sec){
					// The count is written directly rather than through SetCount, so this change
					// is not saved here.
					data.count = sec;
					data.CheckCount();
				}
			}
		}
		
		todayRestTime -= dt;
		// Once midnight passes, the daily state is cleared and the countdown is measured again for
		// the new day.
		if(todayRestTime < 0){
			ClearLastDayData();
			RefreshTodayRestTime();
		}
	}
	
	private void TrackEvent(TypeData data, EventData evt){
		if(data.type == Type.Unique){
			// For example, a token at count 5 gives the flag "token|5". The flag is saved before
			// the event goes out, so a later return to the same count sends nothing.
			string flag = evt.id + "|" + data.count;
			if(!m_uniqueData.Contains(flag)){
				m_uniqueData.Add(flag);
				SaveUniqueData();
				_TrackEvent(evt);
			}
		} 
		else {
			_TrackEvent(evt);
		}
	}
	
	private void _TrackEvent(EventData evt)
	{
		if(evt.isRevenue){
			sdk.TrackRevenue(evt.id, evt.revenue, evt.currency);
		}
		else {
			sdk.TrackEvent(evt.id);
		}
	}
	
	public void TrackEvent(string id)
	{
		sdk.TrackEvent(id);
	}
	
	public void AddCount(string type)
	{
		if(!m_enable){
			return;
		}
		
		m_data[type].AddCount();
	}
	
	public void AddCountDaily(string type) {
		if(!m_enable){
			return;
		}
		
		DateTime now = Now();
		string date = now.ToShortDateString();
		// Only the first call for a counter name on a given day adds one, because the name stays
		// in m_dailyRecord until ClearLastDayData empties it.
		if(!m_dailyRecord.Contains(type)){
			m_dailyRecord.Add(type);
			m_data[type].AddCount();
			SaveDailyRecord();
		}
	}
	
	public void SetCount(string type, int count){
		if(!m_enable){
			return;
		}
		
		m_data[type].SetCount(count);
	}
	
	public void SetCountDaily(string type, int count){
		if(!m_enable){
			return;
		}
		
		DateTime now = Now();
		string date = now.ToShortDateString();
		// Keyed by name, date and value, so the same value is applied once per day while a
		// different value still goes through.
		string flag = type + "|" + date + "|" + count;
		if(!m_dailyRecord.Contains(flag)){
			m_dailyRecord.Add(flag);
			m_data[type].SetCount(count);
			SaveDailyRecord();
		}
	}
	
	public void TimeStart(string type)
	{
		if(!m_enable){
			return;
		}
		TimeStruct timer = new TimeStruct();
		timer.time = 0;
		timer.type = type;
		m_times.Add(timer);
	}
	
	public void TimeEnd(string type)
	{
		if(!m_enable){
			return;
		}
		// Walks backwards so RemoveAt skips no entries, and every timer of that name is removed.
		for(int i = m_times.Count - 1; i >= 0; --i){
			if(m_times[i].type == type){
				m_times.RemoveAt(i);
			}
		}
	}
	
	public void OnPause()
	{
		if(!m_enable){
			return;
		}
		// Only the day is stored, so OnResume can tell whether the pause crossed midnight.
		DB.SetString("AdjustPauseTime", Now().ToShortDateString());
		sdk.OnPause();
	}

	public void OnResume()
	{
		if(!m_enable){
			return;
		}
		
		if(DB.HasKey("AdjustPauseTime")){
			string dateString = DB.GetString("AdjustPauseTime");
			string now = Now().ToShortDateString();
			if(now != dateString){
				ClearLastDayData();
			}
		}
		// No frame counted the pause down, so the time to midnight is measured again.
		RefreshTodayRestTime();
		sdk.OnResume();
	}

	private void RefreshTodayRestTime()
	{
		DateTime now = Now();
		string date = now.ToShortDateString();
		// Parsing the short date back gives today at midnight. At 18:00 the time to tomorrow's
		// midnight is 6 hours, or 21600 seconds.
		DateTime tomorrow = DateTime.Parse(date).AddDays(1);
		TimeSpan ts = tomorrow-now;
		todayRestTime = (float)ts.TotalSeconds;
	}

	public void OnLogin()
	{
		// Written and read in the invariant culture, so a change of the device's language keeps the run.
		string date = Now().ToString("d", System.Globalization.CultureInfo.InvariantCulture);
		DateTime now = DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture);
		// The stored value is "first|last": the first day of the current login run and the last
		// day seen.
		if(DB.HasKey("AdjustLoginInfo")){
			string[] datas = DB.GetString("AdjustLoginInfo").Split('|');
			DateTime first;
			DateTime last;
			// An entry that does not read so (an earlier device format) restarts the run.
			if(!DateTime.TryParse(datas[0], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out first)
				| !DateTime.TryParse(datas[1], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out last)){
				last = DateTime.MinValue;
			}
			TimeSpan ts = now - last;
			// Both dates are midnights, so Days is the whole-day gap, and 0 means the player has
			// already logged in today.
			if(ts.Days == 0){
				return;
			}
			else if(ts.Days == 1){
				ts = now - first;
				// If the run began two days ago, Days is 2, so the count is 3, which fires a key
				// of 3 if one is registered.
				SingletonClass<AdjustManager>.Singleton.SetCountDaily("daily_login", ts.Days + 1);
				DB.SetString("AdjustLoginInfo", datas[0] + "|" + date);
				return;
			}
		}
		// Reached on a first login, on a gap of two or more days, on a negative gap from a clock
		// set back, or on unreadable dates; today starts a new run.
		DB.SetString("AdjustLoginInfo", date + "|" + date);
	}

	private void VerificationInfoDelegate(com.adjust.sdk.purchase.ADJPVerificationInfo verificationInfo)
	{
		Debug.Log("Verification info arrived to unity callback!");
		Debug.Log("Message: " + verificationInfo.Message);
		Debug.Log("Status code: " + verificationInfo.StatusCode);
		Debug.Log("Verification state: " + verificationInfo.VerificationState);
	}

	public void VerfyPurchase(string itemSKU, string itemToken, string developerPayload)
	{
		Debug.Log("Adjust Purchase verify start");
		com.adjust.sdk.purchase.AdjustPurchase.VerifyPurchaseAndroid(
					itemSKU, 
					itemToken, 
					developerPayload, 
					this.VerificationInfoDelegate, 
					"AdjustPurchase");
	}
}
