// The build's settings: analytics keys, modes and links. No real keys ship here; the rate link is the main config's RateUrl.
public class GameEnviroment
{
    public static GameEnviroment Instance { get; } = new GameEnviroment();

    public int clientVersionNumber;
    public bool EnableGA = true;
    public string GA_GameKey = "";
    public string GA_SecretKey = "";
    public string AdjustId = "";
    public string RateUrl = "";
    public bool OffLineMode;

    public bool OpenDevModeOnMobile { get; set; }
    // Off until the settings switch turns it on (DB "MoreEffect", read by UISetting).
    public bool UseShaderEffects { get; set; }
    public Language CurLanguage { get; set; }
    public string LanguageStr { get; set; }
}
