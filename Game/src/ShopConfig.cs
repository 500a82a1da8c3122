/// <summary>
/// Two records with the same shape: a value, a value used on repeat, and a repeatable flag.
/// </summary>
public class HardScoreItem
{
	public float val;
	public float valWhenRepeat;
	public bool repeatAble;
}
public class PayScoreItem
{
	public float val;
	public float valWhenRepeat;
	public bool repeatAble;
}
