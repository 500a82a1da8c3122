/// <summary>
/// UnLockStar is read according to UnLockUser, as a bean cost or as a total star requirement.
/// </summary>
public class BlockerData
{
	public int MapIndex;
	public int Stage;
    public int UnLockUser;      //解锁方式 0：默认 1：魔豆 2：用户id 3：关卡星级数(总)
    public int UnLockStar;      //解锁后使用的魔豆数或解锁需要的关卡星级数(总)
}
