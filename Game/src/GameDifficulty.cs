/// <summary>
/// Holds a level range, a FaileCount and a drop amplification factor.
/// </summary>
public class GameDifficulty
{
    public GameDifficulty()
    {
    }
    
    public int StartLevel { get; set; }


    public int EndLevel { get; set; }


    public int FaileCount { get; set; }


    public float DropAmplification { get; set; }
}
