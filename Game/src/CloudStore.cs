/// <summary>
/// The signed-in player's save record on the cloud server.
/// </summary>
public class CloudStore
{
    public static readonly CloudStore Instance = new CloudStore();

    public CloudObject CurrentUser { get; set; }
}
