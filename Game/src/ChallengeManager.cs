/// <summary>
/// Challenge mode state; only the opened flag is kept.
/// </summary>
public class ChallengeManager
{
    public static int HasOpenChallenge { get; set; }
}
