/// <summary>
/// Static version values for the client, analytics, and the Android and iOS builds.
/// </summary>
public class BuildVersion
{
	public static int clientVersionNumber = 210000;
	public static string GAVersion = "2.1";

	public const int androidVersionCode = 103181;
	public const string androidVersion = "1.0.3181";
	public const string iosVersion = "2.1.3181";
}
