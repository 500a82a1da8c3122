// Analytics settings handed over at start (CastleAppLauncher.CreateApp).
public static class GameEnviromentPlugin
{
    public static bool EnableGA;
    public static string GA_GameKey;
    public static string GA_SecretKey;
    public static string GAVersion;
}
