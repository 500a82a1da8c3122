/// <summary>
/// Platform achievements. Nothing in this build creates one, so Instance stays null and the map skips the refresh.
/// </summary>
public class ArchivementManager
{
    public static ArchivementManager Instance;

    public void RefreshArchivement()
    {
    }
}
