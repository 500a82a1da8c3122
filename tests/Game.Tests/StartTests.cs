using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

// The launcher loads the game, the title window's LoginBtn leads to the map with the HUD.
public class StartTests
{
    [Fact]
    public void LoginLeadsToTheMapWithTheHud()
    {
        PlayerRun run = PlayerRun.Start(@"frames 10
show NGUIRootUI/CenterAnchor/UILogin
click NGUIRootUI/CenterAnchor/UILogin/LoginBtn
frames 60
show
" + PlayerRun.Named + @"show
click NGUIRootUI/CenterAnchor/UIMission/CloseBtn
frames 30
drag 600 300 450 300
frames 30
show MapRoot/MapTerrain
");
        Assert.Contains("LoginBtn", run.ShownAfter("frames 10"));
        string map = run.ShownAfter("frames 60");
        Assert.DoesNotContain("UILogin", map);
        Assert.Contains("MapRoot [MapGlobal]", map);
        Assert.Contains("StarNum [UILabel text=\"0\"]", map);
        Assert.Contains("CoinNum [UILabel text=\"0\"]", map);
        Assert.Contains("StageNum [UILabel text=\"1\"]", map);
        Assert.Contains("HeartNum [UILabel text=\"5\"]", map);
        // A new player's story asks for a name; then it ends and pops up the chapter's mission window.
        Assert.Contains("\n    UIChangeName\n", map);
        string named = run.ShownAfter("click NGUIRootUI/CenterAnchor/UIChangeName/OKBtn");
        Assert.DoesNotContain("NewPlayer(Clone)", named);
        Assert.Contains("\n    UIMission\n", named);
        // The map takes touches again: a drag pans it.
        Func<string, double> terrainX = shown => double.Parse(Regex.Match(shown, "MapTerrain \\[MapDrag\\] pos=\\(([^,]+),").Groups[1].Value, CultureInfo.InvariantCulture);
        double before = terrainX(map);
        double after = terrainX(run.ShownAfter("drag 600 300 450 300"));
        Assert.True(after < before - 100, before + " -> " + after);
        // Signed in to the cloud save at start: the session token is kept.
        Assert.False(string.IsNullOrEmpty((string)run.Prefs["kiitoken"]));
    }

    // An older client's save is upgraded at the first start only, so its stars stay over restarts.
    [Fact]
    public void OldSaveKeepsItsStarsOverRestarts()
    {
        const string script = PlayerRun.Login + "show NGUIRootUI/CenterAnchor/UIHud/TopRight\n";
        PlayerRun first = PlayerRun.Start(script, PlayerRun.Data("{\"ClientVersion\": 150000, \"TotalStar\": 12}"));
        Assert.Contains("StarNum [UILabel text=\"12\"]", first.ShownAfter("frames 60"));
        Assert.Contains("StarNum [UILabel text=\"12\"]", PlayerRun.Start(script, first.DataDir).ShownAfter("frames 60"));
    }

    // On a device whose culture writes decimals with a comma, the config's dot decimals read the same,
    // and a login run saved under another language's date format still reads.
    [Fact]
    public void ConfigReadsTheSameInACommaDecimalCulture() => FreshGame.Run(typeof(StartTests), nameof(StartInGerman));

    private static void StartInGerman()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            FreshGame.Start("{\"AdjustLoginInfo\":\"1/25/2020|1/25/2020\"}");
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal(DateTime.Now.ToString("d", CultureInfo.InvariantCulture) + "|" + DateTime.Now.ToString("d", CultureInfo.InvariantCulture), DB.GetString("AdjustLoginInfo"));
        Assert.Equal(new[] { 1f, 0.1f, 0.2f }, CustomConfig.BombEffectParam[0]);
        Assert.Equal(new[] { 1.5f, 0.15f, 0.3f }, CustomConfig.BombEffectParam[1]);
    }

    // After the last stage the HUD's play button is hidden, and no other one takes its place.
    [Fact]
    public void PlayButtonIsHiddenAfterTheLastStage()
    {
        PlayerRun run = PlayerRun.Start(PlayerRun.Login + "show NGUIRootUI/CenterAnchor/UIHud\n", PlayerRun.Data("{\"StageAvailableCount\": 3, \"FinishedStageCount\": 2}"));
        Assert.DoesNotContain("PlayBtn", run.ShownAfter("frames 60"));
    }
}
