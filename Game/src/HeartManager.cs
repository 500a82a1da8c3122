using System;

/// <summary>
/// Lives and their timed recovery. LocalUser has no heart fields, so the count and the time the
/// recovering heart started are kept in DB "HeartCount" and "HeartTime" (UTC seconds since 1970).
/// </summary>
public static class HeartManager
{
    public const int MaxHeartCount = 5;

    private const string COUNT_KEY = "HeartCount";
    private const string TIME_KEY = "HeartTime";
    private static readonly DateTime m_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // A new player starts with full hearts.
    public static int HeartCount
    {
        get { return DB.HasKey(COUNT_KEY) ? DB.GetInt(COUNT_KEY) : MaxHeartCount; }
        private set { DB.SetInt(COUNT_KEY, value); }
    }

    public static DateTime GetHeartTime
    {
        get { return m_epoch.AddSeconds(DB.GetInt(TIME_KEY)); }
        private set { DB.SetInt(TIME_KEY, (int)(value - m_epoch).TotalSeconds); }
    }

    public static int GetHeartInterval()
    {
        return CapsConfig.Instance.GetHeartInterval;
    }

    /// <summary>
    /// Adds one heart for every full interval passed since the recovering heart started.
    /// </summary>
    public static void RefreshHeart()
    {
        if (HeartCount >= MaxHeartCount)
        {
            return;
        }
        int interval = GetHeartInterval();
        int recovered = (int)((GlobalVars.TimeUtcNow - GetHeartTime).TotalSeconds / interval);
        if (recovered > 0)
        {
            HeartCount = Math.Min(HeartCount + recovered, MaxHeartCount);
            GetHeartTime = GetHeartTime.AddSeconds(recovered * interval);
        }
    }

    /// <summary>
    /// A negative count spends hearts; the stock never goes above MaxHeartCount.
    /// </summary>
    public static void AddHeart(int count)
    {
        // Recovery starts counting when a full stock drops.
        if (HeartCount >= MaxHeartCount)
        {
            GetHeartTime = GlobalVars.TimeUtcNow;
        }
        HeartCount = Math.Min(HeartCount + count, MaxHeartCount);
    }
}
