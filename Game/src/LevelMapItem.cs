/// <summary>
/// Holds a file name together with a stepChange value.
/// </summary>
public class LevelMapItem
{
    public string fileName;
    public int stepChange;
}
