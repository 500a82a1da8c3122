/*
 * Keeps one RiddleManager in the static Singleton and, on creation, loads the player's riddle
 * progress arrays from DB into LocalUser.Current. Singleton is never cleared, so any later
 * construction throws.
 */
using UnityEngine;




public class RiddleManager{
    public const int BOX_NUM = 0;
    public const int MAX_LEVEL = 1;




    public int CurStageNum;
    public static RiddleManager Singleton { get; private set;}
    /// <summary>
    /// OnCreate runs only on the first construction, after Singleton is set.
    /// </summary>
    public RiddleManager()
    {
        if (Singleton == null)
        {
            Singleton = this;
            OnCreate();
        }
        else
        {
            throw new System.Exception();
        }
    }

    public void OnCreate()
    {
        int MAX_SUB_LEVEL = 1;

        

        // Each array is read by key with BOX_NUM and MAX_SUB_LEVEL as sizes, except RiddleStars,
        // which passes 3 as its last argument.
        LocalUser.Current.RiddleRewardProgress = DB.GetIntArray("RiddleRewardProgress", BOX_NUM, MAX_SUB_LEVEL);
        LocalUser.Current.RiddleProgress = DB.GetIntArray("RiddleProgress", BOX_NUM, MAX_SUB_LEVEL);
        LocalUser.Current.RiddleStars = DB.GetIntArray("RiddleStars", BOX_NUM, 3);
        LocalUser.Current.RiddleIsOpening = DB.GetIntArray("RiddleIsOpening", BOX_NUM, MAX_SUB_LEVEL);
        LocalUser.Current.RiddleOpenCountDown = DB.GetIntArray("RiddleOpenCountDown", BOX_NUM, MAX_SUB_LEVEL);
        LocalUser.Current.RiddleAskFriendCount = DB.GetIntArray("RiddleAskFriendCount", BOX_NUM, MAX_SUB_LEVEL);
    }

    /// <summary>
    /// Always returns 0.
    /// </summary>
    public int GetRiddleTotoalCount()
    {
        return 0;
    }
}
