/// <summary>
/// Plain data records: GameItem holds an item's price, unlock, store and bag settings; GameItemPack
/// holds a payment index, price, coins and rewards.
/// </summary>
public class GameItem
{
	public PurchasedItem Item;
    public int Price;
    public int UnLockNum;
    public int UnLockStage;
    public bool IsStore;
    public int StoreOrder;
    public int BagOrder;
    public bool UseInBag;
    public int TimeLimit;
};

public class GameItemPack
{
    public int PayIndex;
    public float Price; 
    public int Coin;
    public GameRewards items;
}
