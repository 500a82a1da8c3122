using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Daily reward, settings, language, back key, app pause, developer panel.
public class AppTests
{
    private static int YyMmDd(DateTime day)
    {
        return day.Year % 100 * 10000 + day.Month * 100 + day.Day;
    }

    private static int Count(string text, string part)
    {
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    // From stage 2 the calendar pops on the map; claimed yesterday for day 6 -> the six past days show their rewards,
    // OK flies day 7's coins and two hammers to the HUD, stores the day and closes the window once.
    [Fact]
    public void DailyRewardStreakContinuesToTheSeventhDay()
    {
        string seed = "{\"StageAvailableCount\": 2, \"DailyRewardedDay\": 12, \"DailyGetRewardDay\": " + YyMmDd(DateTime.Now.AddDays(-1)) + "}";
        PlayerRun run = PlayerRun.Start(PlayerRun.Login + @"wait 1.5
show NGUIRootUI/CenterAnchor/UIDailyRewards
click NGUIRootUI/CenterAnchor/UIDailyRewards/OKBtn
wait 4
show NGUIRootUI/CenterAnchor
", PlayerRun.Data(seed));
        string calendar = run.ShownAfter("wait 1.5");
        Assert.Contains("CountLabel [UILabel text=\"500\"]", calendar);
        Assert.Contains("RewardIcon [UISprite spriteName=\"ItemInGame_Hammer\"]", calendar);
        Assert.Contains("BoardImg [UISprite spriteName=\"DailyRewardDay7\"]", calendar);
        string map = run.ShownAfter("wait 4");
        Assert.DoesNotContain("UIDailyRewards", map);
        Assert.Contains("CoinNum [UILabel text=\"1000\"]", map);
        Assert.Equal("2", ((string)run.Prefs["FreeItems"]).Split('|')[(int)PurchasedItem.ItemInGame_Hammer]);
        Assert.Equal(13, (int)run.Prefs["DailyRewardedDay"]);
        Assert.Equal(YyMmDd(DateTime.Now), (int)run.Prefs["DailyGetRewardDay"]);
        Assert.Equal(1, Count(run.Output, "Audio: play 27UIOut"));
    }

    // No calendar when today's reward is taken, nor before stage 2 is open.
    [Fact]
    public void NoDailyRewardWhenClaimedTodayOrBeforeStageTwo()
    {
        string script = PlayerRun.Login + "wait 2\nshow NGUIRootUI/CenterAnchor\n";
        string today = "{\"StageAvailableCount\": 2, \"DailyRewardedDay\": 8, \"DailyGetRewardDay\": " + YyMmDd(DateTime.Now) + "}";
        Assert.DoesNotContain("UIDailyRewards", PlayerRun.Start(script, PlayerRun.Data(today)).ShownAfter("wait 2"));
        Assert.DoesNotContain("UIDailyRewards", PlayerRun.Start(script).ShownAfter("wait 2"));
    }

    // The daily streak rule: the day after a claim continues it, a gap starts the next week, the same day gives nothing.
    [Fact]
    public void DailyRewardStreakRule()
    {
        LocalUser user = new LocalUser();
        GameEnviroment.Instance.OffLineMode = false;
        int index;
        user.DailyRewardedDay = 10;
        user.DailyGetRewardDay = YyMmDd(DateTime.Now.AddDays(-1));
        Assert.True(user.CanGetDailyReward(out index));
        Assert.Equal(11, index);
        user.DailyGetRewardDay = YyMmDd(DateTime.Now.AddDays(-3));
        Assert.True(user.CanGetDailyReward(out index));
        Assert.Equal(14, index);
        user.DailyGetRewardDay = YyMmDd(DateTime.Now);
        Assert.False(user.CanGetDailyReward(out index));
    }

    // Music, sound and effects switches flip their sprites, are saved, and come back after a restart.
    [Fact]
    public void SettingsSwitchesAreSavedAndShownAfterARestart()
    {
        const string open = "click NGUIRootUI/CenterAnchor/UIHud/SettingBtn\nframes 2\nshow NGUIRootUI/CenterAnchor/UISetting\n";
        PlayerRun first = PlayerRun.Start(PlayerRun.ToMap + open + @"click NGUIRootUI/CenterAnchor/UISetting/Body/Music/MusicBtn
click NGUIRootUI/CenterAnchor/UISetting/Body/Sound/SoundBtn
click NGUIRootUI/CenterAnchor/UISetting/Body/AdvanceEffect/AdvanceEffectBtn
click NGUIRootUI/CenterAnchor/UISetting/RateBtn
click NGUIRootUI/CenterAnchor/UISetting/CloseBtn
frames 2
show NGUIRootUI/CenterAnchor
");
        string shown = first.ShownAfter("frames 2");
        Assert.Contains("AdvanceEffectBtn [UIButton, UIEventListener, UISprite spriteName=\"SwitchOff\"]", shown);
        Assert.Contains("MusicBtn [UIButton, UIEventListener, UISprite spriteName=\"SwitchOn\"]", shown);
        Assert.Contains("Audio: stop music MapMusic", first.Output);
        Assert.Contains("OpenURL:", first.Output);
        Assert.DoesNotContain("UISetting", first.ShownAfter("click NGUIRootUI/CenterAnchor/UISetting/CloseBtn"));
        Assert.Equal(0, (int)first.Prefs["Music"]);
        Assert.Equal(0, (int)first.Prefs["SFX"]);
        Assert.Equal(1, (int)first.Prefs["MoreEffect"]);

        PlayerRun second = PlayerRun.Start(PlayerRun.Login + open, first.DataDir);
        string again = second.ShownAfter("frames 2");
        Assert.Contains("AdvanceEffectBtn [UIButton, UIEventListener, UISprite spriteName=\"SwitchOn\"]", again);
        Assert.Contains("MusicBtn [UIButton, UIEventListener, UISprite spriteName=\"SwitchOff\"]", again);
        Assert.Contains("SoundBtn [UIButton, UIEventListener, UISprite spriteName=\"SwitchOff\"]", again);
        Assert.DoesNotContain("Audio:", second.Output);
    }

    // The settings' name window takes a clean name and refuses one with a forbidden word, which keeps the name.
    [Fact]
    public void NameWindowRefusesAForbiddenWord()
    {
        const string rename = "click NGUIRootUI/CenterAnchor/UIHud/SettingBtn\nframes 10\nclick NGUIRootUI/CenterAnchor/UISetting/ChangeNameBtn\nframes 10\n";
        const string ok = "click NGUIRootUI/CenterAnchor/UIChangeName/OKBtn\n";
        PlayerRun run = PlayerRun.Start(PlayerRun.ToMap + rename + "type NGUIRootUI/CenterAnchor/UIChangeName/NameTxt Tabby\n" + ok + "frames 10\n"
            + rename + "type NGUIRootUI/CenterAnchor/UIChangeName/NameTxt AdminCat\n" + ok + "frames 11\nshow NGUIRootUI/CenterAnchor/UIChangeName\n");
        string refused = run.ShownAfter("frames 11");
        Assert.Contains("MessageLabel [UILabel text=\"ChangeNameForbid\"]", refused);
        Assert.Contains("NameTxt [UIInput value=\"\"]", refused);
        Assert.Equal("Tabby", (string)run.Prefs["DisplayName"]);
        Assert.True(FilterWord.Instance.IsIllegal("AdminCat"));
        Assert.False(FilterWord.Instance.IsIllegal("Tabby"));
    }

    // The name window's callback, run after OK, sees the new name (here the cat's).
    [Fact]
    public void NameWindowCallbackSeesTheNewName() => FreshGame.Run(typeof(AppTests), nameof(NameTheCat));

    private static void NameTheCat()
    {
        FreshGame.Start(null);
        string seen = null;
        UIChangeName.Show(() => seen = StoryManager.Singleton.CatName, true);
        Player.Type("NGUIRootUI/CenterAnchor/UIChangeName/NameTxt", "Mittens");
        Player.Click("NGUIRootUI/CenterAnchor/UIChangeName/OKBtn");
        Assert.Equal("Mittens", seen);
    }

    // A building's feedback asked for while another plays waits; if its first retry finds the slot taken
    // again, it is retried once the slot is free and then plays.
    [Fact]
    public void PendingFeedbackIsRetriedUntilItPlays() => FreshGame.Run(typeof(AppTests), nameof(RetryFeedback));

    private static void RetryFeedback()
    {
        FreshGame.Start(null);
        // The global that a playing feedback's FSM holds and clears at its end.
        HutongGames.PlayMaker.FsmGameObject current = PlayMakerGlobals.Instance.Variables.FindFsmGameObject("CurrentFeedback");
        BuildingFeedback building = new GameObject("Bakery").AddComponent<BuildingFeedback>();
        building.fsmName = "Bakery";
        int id = FeedbackManager.Singleton.AddFeedback(building);
        current.Value = new GameObject("Playing");
        building.OnFeedback(id);
        current.Value = null;
        Player.Frames(1);
        current.Value = new GameObject("Playing");
        Player.Wait(4);
        current.Value = null;
        Player.Wait(4);
        Assert.NotNull(current.Value);
        Assert.StartsWith("Bakery", current.Value.name);
    }

    // The language window (from settings) switches to French, closes, and the choice is used at the next start, numbers kept.
    [Fact]
    public void ChangedLanguageIsUsedAtTheNextStart()
    {
        PlayerRun first = PlayerRun.Start(PlayerRun.ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/SettingBtn
frames 2
click NGUIRootUI/CenterAnchor/UISetting/LanguageBtn
click NGUIRootUI/CenterAnchor/UIChangeLanguage/EnglishBtn
show NGUIRootUI/CenterAnchor
click NGUIRootUI/CenterAnchor/UIChangeLanguage/FrenchBtn
frames 3
show NGUIRootUI/CenterAnchor
");
        string picker = first.ShownAfter("click NGUIRootUI/CenterAnchor/UIChangeLanguage/EnglishBtn");
        Assert.Contains("FrenchBtn", picker);
        Assert.DoesNotContain("UISetting", picker);
        string map = first.ShownAfter("frames 3");
        Assert.DoesNotContain("UIChangeLanguage", map);
        Assert.Contains("SettingBtn", map);
        Assert.Equal("French", (string)first.Prefs["MultiLanguageConfig"]);

        PlayerRun second = PlayerRun.Start(PlayerRun.Login + BoardTests.Play + "show NGUIRootGameArea/LeftAnchor/UIGameHead/LevelTxt\n", first.DataDir);
        Assert.Contains("set systemLanguge French", second.Output);
        Assert.Contains("LevelTxt [UILabel text=\"Niveau 1\"]", second.Output);
    }

    // Back on the title and with no pop-up hands exit to the ad SDK; with a pop-up it only closes it.
    [Fact]
    public void BackKeyClosesThePopUpElseHandsExitToTheAdSdk()
    {
        PlayerRun run = PlayerRun.Start(@"frames 10
back
click NGUIRootUI/CenterAnchor/UILogin/LoginBtn
frames 60
click NGUIRootUI/CenterAnchor/UIHud/SettingBtn
frames 2
back
show NGUIRootUI/CenterAnchor
back
");
        Assert.Equal(2, Count(run.Output, "SDKExit()"));
        Assert.Equal(1, Count(run.Output, "Starter_002_ClickBack"));
        int closed = run.Output.IndexOf("> show", StringComparison.Ordinal);
        Assert.Equal(1, Count(run.Output.Substring(0, closed), "SDKExit()"));
        Assert.DoesNotContain("UISetting", run.ShownAfter("frames 2"));
    }

    // Pause stops the music, resume brings back the map's or the level's; ignored while loading, silent with music off.
    [Fact]
    public void PauseStopsTheMusicAndResumeBringsItBack()
    {
        PlayerRun run = PlayerRun.Start(@"frames 2
pause
resume
frames 8
click NGUIRootUI/CenterAnchor/UILogin/LoginBtn
frames 60
" + PlayerRun.Named + @"click NGUIRootUI/CenterAnchor/UIMission/CloseBtn
frames 30
pause
resume
click NGUIRootUI/CenterAnchor/UIHud/BottomRight/PlayBtn
frames 2
click NGUIRootUI/CenterAnchor/UIStageInfo/PlayBtn
frames 60
pause
resume
");
        Assert.Equal(2, Count(run.Output, "Adjust.onPause()"));
        Assert.Equal(2, Count(run.Output, "Adjust.onResume()"));
        string[] map = run.Output.Split("> pause");
        Assert.Contains("Audio: stop music MapMusic", map[2]);
        Assert.Contains("Audio: music MapMusic", map[2]);
        Assert.Contains("Audio: stop music match", map[3]);
        Assert.Contains("> resume\nAudio: music match", map[3]);

        PlayerRun silent = PlayerRun.Start(PlayerRun.ToMap + "pause\nresume\n", PlayerRun.Data("{\"Music\": 0}"));
        Assert.DoesNotContain("Audio: music", silent.Output);
        Assert.Contains("Adjust.onResume()", silent.Output);
    }

    // A new player given the developer name gets the HUD's test button; the panel jumps progress, adds stars and coins, clears the save and plays any level.
    [Fact]
    public void DeveloperPanelChangesProgressAndClearsTheSave()
    {
        PlayerRun run = PlayerRun.Start(PlayerRun.ToMap.Replace("Kitty", PlayerRun.Developer) + @"click NGUIRootUI/CenterAnchor/UIHud/TestBtn
type NGUIRootUI/CenterAnchor/UITest/LevelInput 2
click NGUIRootUI/CenterAnchor/UITest/TestJumpBtn
click NGUIRootUI/CenterAnchor/UITest/TestAddStar10Btn
click NGUIRootUI/CenterAnchor/UITest/TestAddStarBtn
click NGUIRootUI/CenterAnchor/UITest/TestAddCoinBtn
click NGUIRootUI/CenterAnchor/UITest/CancelBtn
frames 200
show NGUIRootUI/CenterAnchor
click NGUIRootUI/CenterAnchor/UIHud/TestBtn
click NGUIRootUI/CenterAnchor/UITest/TestClearLocalDataBtn
click NGUIRootUI/CenterAnchor/UITest/TestPlayBtn
frames 10
");
        string hud = run.ShownAfter("frames 200");
        Assert.DoesNotContain("UITest", hud);
        Assert.Contains("StageNum [UILabel text=\"2\"]", hud);
        Assert.Contains("StarNum [UILabel text=\"11\"]", hud);
        Assert.Contains("CoinNum [UILabel text=\"12000\"]", hud);
        Assert.Contains("GA: progression Start Stage2", run.Output);
        Assert.False(run.Prefs.ContainsKey("StageAvailableCount"));
    }
}
