/// <summary>
/// Booster stock, one count per PurchasedItem, saved as DB "FreeItems" ('|'-joined counts indexed
/// by PurchasedItem).
/// </summary>
public class GameUserItemManager
{
    public class GameUserItem
    {
        public int Count;
    }

    private const string ITEMS_KEY = "FreeItems";

    private static GameUserItemManager m_instance;
    // One entry per PurchasedItem up to and including None, so GetItem(None) has an empty stock.
    private GameUserItem[] m_items = new GameUserItem[(int)PurchasedItem.None + 1];

    private GameUserItemManager()
    {
        for (int i = 0; i < m_items.Length; i++)
        {
            m_items[i] = new GameUserItem();
        }
        ReloadItemData();
    }

    public static GameUserItemManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameUserItemManager();
            }
            return m_instance;
        }
    }

    public void ReloadItemData()
    {
        int[] counts = Util.ParseStringToIntArray(DB.GetString(ITEMS_KEY), new string[] { "|" });
        for (int i = 0; i < m_items.Length; i++)
        {
            m_items[i].Count = i < counts.Length ? counts[i] : 0;
        }
    }

    public GameUserItem GetItem(PurchasedItem item)
    {
        return m_items[(int)item];
    }

    public int GetItemCount(PurchasedItem item)
    {
        return m_items[(int)item].Count;
    }

    /// <summary>
    /// The use is also reported to UserData's pending item delta.
    /// </summary>
    public bool UseItem(PurchasedItem item, int count)
    {
        GameUserItem userItem = m_items[(int)item];
        if (userItem.Count < count)
        {
            return false;
        }
        userItem.Count -= count;
        Save();
        UserData.Singleton.UseItem(item, count);
        return true;
    }

    /// <summary>
    /// Time-limited items are kept as plain stock.
    /// </summary>
    public void AddItem(PurchasedItem item, int count, int timeLimit = 0)
    {
        m_items[(int)item].Count += count;
        Save();
    }

    private void Save()
    {
        int[] counts = new int[(int)PurchasedItem.None];
        for (int i = 0; i < counts.Length; i++)
        {
            counts[i] = m_items[i].Count;
        }
        DB.SetString(ITEMS_KEY, Util.ParseIntArrayToString(counts, '|'));
    }
}
