/// <summary>
/// Checks player and pet names against a list of forbidden words.
/// </summary>
public class FilterWord
{
    public static readonly FilterWord Instance = new FilterWord();

    private string[] m_words = { "admin", "moderator", "fuck", "shit" };

    /// <summary>
    /// True when the name contains a forbidden word, in any letter case.
    /// </summary>
    public bool IsIllegal(string name)
    {
        string lower = name.ToLowerInvariant();
        foreach (string word in m_words)
        {
            if (lower.Contains(word))
            {
                return true;
            }
        }
        return false;
    }
}
