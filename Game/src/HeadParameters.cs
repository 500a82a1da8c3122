/// <summary>
/// What the request headers and URLs of one cloud call are made from.
/// </summary>
public class HeadParameters
{
    public string AppId { get; set; }
    public string Appkey { get; set; }
    public string Token { get; set; }
    public string Url { get; set; }
    public CloudServerType ServerType { get; set; }
}
