/*
 * Keeps stars, coins and free items as a server value plus a locally pending change, both
 * persisted to DB, so local play survives until an upload succeeds. Item changes accumulate in a
 * 30-slot delta array. SyncDataFromServer compares each local value with the server value plus its
 * delta; on a mismatch it adopts the server value and discards the delta. UploadUserData saves the
 * other managers first, copies local values into the server fields and uploads, and success clears
 * all deltas. CheckDataUpdate migrates saves from older clients.
 */
using UnityEngine;

public class UserData : SingletonClass<UserData> {
    #region const
    private const string STAR_LOCAL_CHANGE_KEY="UserDataStar_LocalChange";
    private const string COIN_LOCAL_CHANGE_KEY="UserDataCoin_LocalChange";
    private const string ITEM_LOCAL_CHANGE_KEY="UserDataItem_LocalChange";

    private const string STAR_KEY="UserDataStar";
    #endregion

    #region variable
    private int m_star;
    private int m_starLocalChange;
    private int m_coinLocalChange;
    /// <summary>
    /// Pending change per item, indexed by PurchasedItem; UseItem adds positive counts and AddItem
    /// adds negative ones.
    /// </summary>
    private int[] m_localItemsChange;
    #endregion

    #region 构造
    public UserData() {
        m_star=DB.GetInt(STAR_KEY);
        m_starLocalChange=DB.GetInt(STAR_LOCAL_CHANGE_KEY);
        m_coinLocalChange=DB.GetInt(COIN_LOCAL_CHANGE_KEY);
        m_localItemsChange=Util.ParseStringToIntArray(DB.GetString(ITEM_LOCAL_CHANGE_KEY),new string[] { "|" });
    }
    #endregion

    /// <summary>
    /// Setting folds the difference into the pending change: starting from 10 with change 0,
    /// setting 13 leaves change 3.
    /// </summary>
    public int Star {
        get { return m_star; }
        set {
            m_starLocalChange+=value-m_star;
            DB.SetInt(STAR_LOCAL_CHANGE_KEY,m_starLocalChange);
            m_star=value;
            DB.SetInt(STAR_KEY,m_star);
        }
    }

    /// <summary>
    /// Zeroes all values and pending changes and writes the zeros through SaveData.
    /// </summary>
    public void ClearData() {
        m_star=0;
        m_starLocalChange=0;
        m_coinLocalChange=0;
        m_localItemsChange=new int[0];
        DB.DeleteKey(ITEM_LOCAL_CHANGE_KEY);
        LocalUser.Current.Coins=0;
        SaveData();
    }

    /// <summary>
    /// A stored version of 0 skips both migrations. The first moves the old star and coin values
    /// into the new keys and counts all of them as pending change. It also turns old free items
    /// into negated item changes (first 30 slots) and makes MemoryMission re-derive finished
    /// entries.
    /// </summary>
    public void CheckDataUpdate() {
        int userClientVer=DB.GetInt("ClientVersion");
        if(userClientVer!=0&&userClientVer<153122) {
            DB.DeleteKey("HasOpenChallenge");
            ChallengeManager.HasOpenChallenge=0;

            m_star=DB.GetInt("TotalStar");
            DB.DeleteKey("TotalStar");
            DB.SetInt(STAR_KEY,m_star);
            m_starLocalChange=m_star;
            DB.SetInt(STAR_LOCAL_CHANGE_KEY,m_starLocalChange);
            
            m_coinLocalChange=DB.GetInt("Coins");
            DB.SetInt(COIN_LOCAL_CHANGE_KEY,m_coinLocalChange);

            string strFreeItem=DB.GetString("FreeItems");
            int[] freeItems=Util.ParseStringToIntArray(strFreeItem,new string[] { "|" });
            m_localItemsChange=new int[30];
            for(int i=0;i<freeItems.Length&&i<m_localItemsChange.Length;i++) {
                m_localItemsChange[i]=-(freeItems[i]);
            }
            DB.SetIntArray(ITEM_LOCAL_CHANGE_KEY,m_localItemsChange);
            
            MemoryMission.UpgradeFrom14=true;
        }

        // Saves at or below this version in chapter 3 get major progress reset to 1 and finished
        // castle missions dropped; the error flag stays until an upload succeeds.
        if(userClientVer!=0&&userClientVer<=183122 &&
            DB.GetInt("CastleMissionChapter")==3) {
            DB.SetInt("CastleMissionMajorProgress",1);
            DB.SetInt("CastleMission_DataErrorBefore1.8",1);
            DB.DeleteKey("CastleMissionFinished");
        }
        // Checked once: from now on the save counts as this client's.
        DB.SetInt("ClientVersion",GameEnviroment.Instance.clientVersionNumber);
    }

    public void SyncDataFromServer() {
        bool menuChanged=false;
        // Server plus pending change must equal the local value. With server 10, change 3 and
        // local 13, nothing changes. If the server reads 12, then 15 differs from 13, so stars
        // become 12 and the pending 3 is dropped.
        if(m_star!=LocalUser.Current.Star_Server+m_starLocalChange) {
            Debug.Log(string.Format("sync star:{0},{1},{2}",LocalUser.Current.Star_Server,m_star,m_starLocalChange));
            menuChanged=true;
            m_star=LocalUser.Current.Star_Server;
            m_starLocalChange=0;

            DB.SetInt(STAR_KEY,m_star);
            DB.SetInt(STAR_LOCAL_CHANGE_KEY,m_starLocalChange);
        }

        // Coins follow the same rule, with the absolute value held in LocalUser.Coins.
        if(LocalUser.Current.Coins!=LocalUser.Current.Coins_Server+m_coinLocalChange) {
            Debug.Log(string.Format("sync coin:{0},{1},{2}",LocalUser.Current.Coins_Server,LocalUser.Current.Coins,m_coinLocalChange));
            menuChanged=true;
            LocalUser.Current.Coins=LocalUser.Current.Coins_Server;
            m_coinLocalChange=0;

            DB.SetInt(COIN_LOCAL_CHANGE_KEY,m_coinLocalChange);
            DB.SetInt("Coins",LocalUser.Current.Coins);
            PaymentManager.GetInstance().ReloadCoins();
        }

        bool itemChanged=false;
        int[] curItem=Util.ParseStringToIntArray(DB.GetString("FreeItems"),new string[] { "|" });
        // Local holdings are the FreeItems in DB plus the pending item changes. A slot that
        // Util.ArrayValueEqual reports unequal, checked up to the longer array's length, counts as
        // a mismatch, and server items then replace the local ones.
        curItem=Util.ArrayAdd(curItem,m_localItemsChange);
        int[] serverItem=Util.ParseStringToIntArray(LocalUser.Current.Items_Server,new string[] { "|" });
        for(int i=0;i<curItem.Length||i<serverItem.Length;i++) {
            if(!Util.ArrayValueEqual(curItem,serverItem,i)) {
                itemChanged=true;
                break;
            }
        }

        if(itemChanged) {
            m_localItemsChange=new int[0];
            DB.DeleteKey(ITEM_LOCAL_CHANGE_KEY);
            DB.SetString("FreeItems",LocalUser.Current.Items_Server);
            GameUserItemManager.Instance.ReloadItemData();
        }

        if(menuChanged) {
            HudManager.Instance.RefreshMenu();
        }
    }

    public void SaveData() {
        DB.SetInt(STAR_KEY,m_star);
        DB.SetInt(STAR_LOCAL_CHANGE_KEY,m_starLocalChange);
        DB.SetInt(COIN_LOCAL_CHANGE_KEY,m_coinLocalChange);
        DB.SetInt("Coins",LocalUser.Current.Coins);
        PaymentManager.GetInstance().ReloadCoins();
    }

    /// <summary>
    /// Order matters: the managers save into DB and LocalUser first so the upload carries their
    /// current data, and only then are the server fields set from local values.
    /// </summary>
    public void UploadUserData() {
        SelectMission.Singleton.SaveSelect();
        MemoryMission.Singleton.SaveData();
        BuildingManager.Singleton.SaveData();
        CastleMissionManager.Singleton.SaveData();

        LocalUser.Current.Star_Server=m_star;
        LocalUser.Current.Coins_Server=LocalUser.Current.Coins;
        LocalUser.Current.FreeItems=DB.GetString("FreeItems");
        LocalUser.Current.Items_Server=LocalUser.Current.FreeItems;
        CloudLoginManager.Instance.UploadUserData(UploadUserDataSuccess,null);
    }

    /// <summary>
    /// Runs only on success; pending changes are cleared because the server now holds the uploaded
    /// values.
    /// </summary>
    private void UploadUserDataSuccess() {
        m_starLocalChange=0;
        m_coinLocalChange=0;
        m_localItemsChange=new int[0];
        DB.DeleteKey(ITEM_LOCAL_CHANGE_KEY);
        SaveData();
        if(DB.HasKey("CastleMission_DataErrorBefore1.8")) {
            DB.DeleteKey("CastleMission_DataErrorBefore1.8");
        }
    }

    /// <summary>
    /// Changes only the pending delta; LocalUser.Coins is not touched here or in AddCoins.
    /// </summary>
    public void ConsumeCoins(int count) {
        m_coinLocalChange+=-(count);
        DB.SetInt(COIN_LOCAL_CHANGE_KEY,m_coinLocalChange);
    }

    public void AddCoins(int count) {
        m_coinLocalChange+=count;
        DB.SetInt(COIN_LOCAL_CHANGE_KEY,m_coinLocalChange);
    }

    /// <summary>
    /// When analytics are enabled, sends one event per unit used. item must index within the
    /// 30-slot delta array, or the assignment throws.
    /// </summary>
    public void UseItem(PurchasedItem item,int count=1) {
        if(GameEnviroment.Instance.EnableGA) {
            string curEvent;
            if(GlobalVars.CurAppFlow==TAppFlow.GameMode_Normal) {
                curEvent=string.Format("UseItem_Stage{0}:",GlobalVars.CurStageNum);
            } else {
                curEvent=string.Format("UseItem_In_{0}:",GlobalVars.CurAppFlow.ToString());
            }
            for(int c=0;c<count;c++) {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent(curEvent+item.ToString());
            }
        }
        int[] itemDelta=new int[30];
        itemDelta[(int)item]=count;
        m_localItemsChange=Util.ArrayAdd(m_localItemsChange,itemDelta);
        DB.SetString(ITEM_LOCAL_CHANGE_KEY,Util.ParseIntArrayToString(m_localItemsChange,'|'));
    }

    /// <summary>
    /// Recorded as a negative delta, the opposite sign to UseItem.
    /// </summary>
    public void AddItem(PurchasedItem item,int count) {
        int[] itemDelta=new int[30];
        itemDelta[(int)item]=-(count);
        m_localItemsChange=Util.ArrayAdd(m_localItemsChange,itemDelta);
        DB.SetString(ITEM_LOCAL_CHANGE_KEY,Util.ParseIntArrayToString(m_localItemsChange,'|'));
    }
}
