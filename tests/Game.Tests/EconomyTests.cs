using System;
using System.IO;
using StandIn.Billing;
using StandIn.Cloud;
using StandIn.Social;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Coins, hearts, the shop, ads, rating, analytics, the cloud save and social sign-in.
// The tests that set stand-ins' test switches run in a FreshGame, where PlayerRun.Start runs the player in process.
public class EconomyTests
{
    private const string VideoReady = "com.magicseven.lib.SDKAgent.hasVideo";

    private static long UnixNow
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }

    // With a video ready the HUD offers it once a day; watching it gives 50 coins and the music
    // comes back when the app resumes.
    [Fact]
    public void HudVideoGivesCoinsOnceADay() => FreshGame.Run(typeof(EconomyTests), nameof(WatchHudVideo));

    private static void WatchHudVideo()
    {
        AndroidJavaObject.TestAnswers[VideoReady] = true;
        PlayerRun run = PlayerRun.Start(PlayerRun.ToMap + @"show NGUIRootUI/CenterAnchor/UIHud
click NGUIRootUI/CenterAnchor/UIHud/VideoAdsBtn
wait 2
show NGUIRootUI/CenterAnchor/UIHud
pause
resume
");
        Assert.Contains("VideoAdsBtn", run.ShownAfter("frames 60"));
        string after = run.ShownAfter("wait 2");
        Assert.DoesNotContain("VideoAdsBtn", after);
        Assert.Contains("CoinNum [UILabel text=\"2050\"]", after);
        Assert.Equal(2050, (int)run.Prefs["Coins"]);
        Assert.Contains("Audio: music MapMusic", run.Output.Substring(run.Output.IndexOf("> resume")));
    }

    // The mission board's video row allows five videos a day, each followed by a 30-minute wait.
    [Fact]
    public void MissionBoardVideoLimits() => FreshGame.Run(typeof(EconomyTests), nameof(WatchMissionBoardVideo));

    private static void WatchMissionBoardVideo()
    {
        AndroidJavaObject.TestAnswers[VideoReady] = true;
        string today = DateTime.Now.ToShortDateString();
        string data = PlayerRun.Data("{\"CastleMissionMajorProgress\":2,\"WatchVideoDate\":\"" + today + "\",\"WatchVideoCount\":4}");
        PlayerRun run = PlayerRun.Start(PlayerRun.ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/MissionBtn
frames 30
show NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List
click NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/AdItem/WatchBtn
frames 5
show NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List
click NGUIRootUI/CenterAnchor/UIMission/CloseBtn
frames 30
click NGUIRootUI/CenterAnchor/UIHud/MissionBtn
frames 30
show NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List
", data);
        Assert.Contains("FreeRewadDesc", run.ShownAfter("frames 30"));
        // Watched: the coins come, the row waits.
        Assert.DoesNotContain("FreeRewadDesc", run.ShownAfter("frames 5"));
        Assert.Equal(2050, (int)run.Prefs["Coins"]);
        Assert.Equal(5, (int)run.Prefs["WatchVideoCount"]);
        // The fifth of the day was the last.
        string reopened = run.Output.Substring(run.Output.LastIndexOf("> show"));
        Assert.DoesNotContain("AdItem", reopened);
    }

    // Within the 30-minute wait after a video the row counts down instead of offering one.
    [Fact]
    public void MissionBoardVideoCountsDownTheWait() => FreshGame.Run(typeof(EconomyTests), nameof(WaitForMissionBoardVideo));

    private static void WaitForMissionBoardVideo()
    {
        AndroidJavaObject.TestAnswers[VideoReady] = true;
        string data = PlayerRun.Data("{\"CastleMissionMajorProgress\":2,\"WatchVideoTime\":\"" + DateTime.Now.AddMinutes(10) + "\"}");
        PlayerRun run = PlayerRun.Start(PlayerRun.ToMap + "click NGUIRootUI/CenterAnchor/UIHud/MissionBtn\nframes 30\nshow NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/AdItem\n", data);
        string row = run.ShownAfter("frames 30");
        Assert.Matches("Time \\[UILabel text=\"(09|10):[0-5][0-9]\"\\]", row);
        Assert.DoesNotContain("FreeRewadDesc", row);
    }

    // The HUD's coin button opens the shop; a paid pack credits its coins, is verified, is uploaded
    // to the cloud save and removes the ads.
    [Fact]
    public void CoinShopCreditsAPaidPack() => FreshGame.Run(typeof(EconomyTests), nameof(BuyPaidPack));

    private static void BuyPaidPack()
    {
        StoreBilling.TestPaid = true;
        PlayerRun run = PlayerRun.Start(PlayerRun.ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/AddCoinBtn
frames 10
show NGUIRootUI/CenterAnchor/UIStore
click NGUIRootUI/CenterAnchor/UIStore/CoinItem/BuyBtn
wait 2
show NGUIRootUI/CenterAnchor/UIHud
");
        string store = run.ShownAfter("frames 10");
        Assert.Contains("CoinNum [UILabel text=\"1000\"]", store);
        Assert.Contains("Price [UILabel text=\"$0.99\"]", store);
        Assert.Contains("Pic [UISprite spriteName=\"BankGlod-1\"]", store);
        Assert.Contains("Price [UILabel text=\"$9.99\"]", store);
        Assert.Contains("CoinNum [UILabel text=\"3000\"]", run.ShownAfter("wait 2"));
        Assert.Equal(3000, (int)run.Prefs["Coins"]);
        Assert.Equal(99, (int)run.Prefs["PurchaseInTotal"]);
        Assert.Equal(1, (int)run.Prefs["AdsRemoved"]);
        Assert.Contains("hideBanner", run.Output);
        Assert.Contains("Adjust Purchase verify start", run.Output);
        // Uploaded: the pending coin change is settled.
        Assert.Contains("Post code:201  http://127.0.0.1:8765/api/apps/castle-app/users/me/buckets/UserData/objects", run.Output);
        Assert.Equal(0, (int)run.Prefs["UserDataCoin_LocalChange"]);
    }

    // An unpaid purchase of any of the three packs credits nothing and leaves the ads on.
    [Fact]
    public void UnpaidPurchaseCreditsNothing()
    {
        PlayerRun run = PlayerRun.Start(PlayerRun.ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/AddCoinBtn
frames 10
click NGUIRootUI/CenterAnchor/UIStore/CoinItem/BuyBtn
frames 10
click NGUIRootUI/CenterAnchor/UIStore/CoinItem#2/BuyBtn
frames 10
click NGUIRootUI/CenterAnchor/UIStore/CoinItem#3/BuyBtn
wait 2
show NGUIRootUI/CenterAnchor/UIHud
");
        Assert.Contains("Billing: g7_cpba1711010.coins1000.99 unpaid", run.Output);
        Assert.Equal(3, run.Output.Split(" unpaid").Length - 1);
        Assert.Contains("CoinNum [UILabel text=\"2000\"]", run.ShownAfter("wait 2"));
        Assert.Equal(2000, (int)run.Prefs["Coins"]);
        Assert.Null(run.Prefs["AdsRemoved"]);
        Assert.DoesNotContain("hideBanner", run.Output);
    }

    // With no hearts left, playing opens the hearts window with the time to the next heart;
    // refilling for 100 coins fills all five and offers to play.
    [Fact]
    public void OutOfHeartsRefillsForCoins()
    {
        string data = PlayerRun.Data("{\"HeartCount\":0,\"HeartTime\":" + (UnixNow - 100) + ",\"Coins\":150,\"NewPlayerCoin\":1}");
        PlayerRun run = PlayerRun.Start(PlayerRun.ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/BottomRight/PlayBtn
frames 10
click NGUIRootUI/CenterAnchor/UIStageInfo/PlayBtn
frames 5
show NGUIRootUI/CenterAnchor/UINoMoreHearts
click NGUIRootUI/CenterAnchor/UINoMoreHearts/FullHeartBtn
wait 2
show NGUIRootUI/CenterAnchor
", data);
        string window = run.ShownAfter("frames 5");
        Assert.Contains("HeartTime [UILabel text=\"UINoMoreHeartsHint2 28:", window);
        Assert.Contains("CoinNum [UILabel text=\"100\"]", window);
        string after = run.ShownAfter("wait 2");
        Assert.Contains("HeartFullBoard", after);
        Assert.DoesNotContain("NoMoreHeartBoard", after);
        Assert.Contains("HeartNum [UILabel text=\"5\"]", after);
        Assert.Contains("CoinNum [UILabel text=\"50\"]", after);
        Assert.Equal(5, (int)run.Prefs["HeartCount"]);
        Assert.Equal(50, (int)run.Prefs["Coins"]);
        Assert.Contains("GA: resource Source Heart 5 UseItem Add5Heart", run.Output);
    }

    // Hearts come back one per 30 minutes of the game's clock; short of coins, the refill opens the shop instead.
    [Fact]
    public void HeartsRecoverAndRefillNeedsCoins()
    {
        long started = UnixNow - 3700;
        string data = PlayerRun.Data("{\"HeartCount\":2,\"HeartTime\":" + started + ",\"Coins\":50,\"NewPlayerCoin\":1}");
        PlayerRun run = PlayerRun.Start(PlayerRun.ToMap + @"wait 2
show NGUIRootUI/CenterAnchor/UIHud/TopLeft
click NGUIRootUI/CenterAnchor/UIHud/AddHeartBtn
frames 5
click NGUIRootUI/CenterAnchor/UINoMoreHearts/FullHeartBtn
frames 6
show NGUIRootUI/CenterAnchor
wait 1800
show NGUIRootUI/CenterAnchor/UIHud/TopLeft
", data);
        string hud = run.ShownAfter("wait 2");
        Assert.Contains("HeartNum [UILabel text=\"4\"]", hud);
        Assert.Contains("HeartTime [UILabel text=\"28:", hud);
        Assert.Contains("UIStore", run.ShownAfter("frames 6"));
        Assert.Contains("HeartNum [UILabel text=\"5\"]", run.ShownAfter("wait 1800"));
        Assert.Equal(started + 5400, (long)run.Prefs["HeartTime"]);
        Assert.Equal(5, (int)run.Prefs["HeartCount"]);
        Assert.Equal(50, (int)run.Prefs["Coins"]);
    }

    // Pausing a level shows an interstitial (BoardTests), unless the ads were removed (saved by a purchase).
    [Fact]
    public void PauseShowsNoInterstitialWhenAdsRemoved()
    {
        PlayerRun run = PlayerRun.Start(PlayerRun.ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/BottomRight/PlayBtn
frames 10
click NGUIRootUI/CenterAnchor/UIStageInfo/PlayBtn
frames 60
click NGUIRootUI/CenterAnchor/UIFTUENew/NextBtn
click NGUIRootUI/RightAnchor/UIGameMenu/PauseBtn
frames 10
show NGUIRootUI/RightAnchor/UIGameMenu
", PlayerRun.Data("{\"AdsRemoved\":1}"));
        Assert.Contains("CloseBtn", run.ShownAfter("click NGUIRootUI/RightAnchor/UIGameMenu/PauseBtn"));
        Assert.DoesNotContain("showInterstitial", run.Output);
    }

    // An interstitial is asked of the ad SDK as the regular interstitial of its placement, the one
    // IsInsertADReady checks, by either overload.
    [Fact]
    public void InterstitialAsksForTheRegularInterstitial() => FreshGame.Run(typeof(EconomyTests), nameof(AskForInterstitials));

    private static void AskForInterstitials()
    {
        IAdsAdapter ads = new AndroidAdapter();
        Assert.True(ads.ShowInsertAD("success"));
        Assert.True(ads.ShowInsertAD(true, "pause"));
        Assert.Contains("SDKAgent.showInterstitial(success)", FreshGame.Output);
        Assert.Contains("SDKAgent.showInterstitial(pause)", FreshGame.Output);
    }

    // Ending a timed count stops every timer of its type: the shop's watch time, started twice, reaches
    // no 3-second event after its end.
    [Fact]
    public void TimedCountEndsEveryTimerOfItsType() => FreshGame.Run(typeof(EconomyTests), nameof(EndTimedCount));

    private static void EndTimedCount()
    {
        FreshGame.Start(null);
        AdjustManager.Singleton.TimeStart("watch_time");
        AdjustManager.Singleton.TimeStart("watch_time");
        AdjustManager.Singleton.TimeEnd("watch_time");
        Player.Wait(4);
        Assert.DoesNotContain("adjust TrackEvent j9vdol", FreshGame.Output);
    }

    // After a pause of hours on the same day, which no frame counted down, the daily counts still
    // reset at midnight: resume measures the time to midnight again.
    [Fact]
    public void ResumeMeasuresTheTimeToMidnightAgain() => FreshGame.Run(typeof(EconomyTests), nameof(ResumeAfterHours));

    private static void ResumeAfterHours()
    {
        FreshGame.Start(null);
        System.Reflection.FieldInfo rest = typeof(AdjustManager).GetField("todayRestTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // Five hours paused: the countdown stands five hours behind the clock.
        rest.SetValue(AdjustManager.Singleton, (float)rest.GetValue(AdjustManager.Singleton) + 5 * 3600);
        Player.Pause();
        Player.Resume();
        double toMidnight = (DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds;
        Assert.InRange((float)rest.GetValue(AdjustManager.Singleton), toMidnight - 60, toMidnight + 1);
    }

    // Counters are kept and saved, and the event for the exact count reached is sent: a third
    // day in a row, the fifth opening of the shop (a once-only event).
    [Fact]
    public void AnalyticsCountsAndSendsEvents()
    {
        DateTime today = DateTime.Now.Date;
        string data = PlayerRun.Data("{\"AdjustLoginInfo\":\"" + today.AddDays(-2).ToShortDateString() + "|" + today.AddDays(-1).ToShortDateString()
            + "\",\"AdjustCount\":\"open_shop|4\"}");
        PlayerRun run = PlayerRun.Start(PlayerRun.ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/AddCoinBtn
frames 10
click NGUIRootUI/CenterAnchor/UIStore/CloseBtn
frames 10
click NGUIRootUI/CenterAnchor/UIHud/AddCoinBtn
frames 10
", data);
        Assert.Contains("adjust TrackEvent pthmu6", run.Output);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Output, "adjust TrackEvent mcovqf"));
        string counts = (string)run.Prefs["AdjustCount"];
        Assert.Contains("daily_login|3", counts);
        Assert.Contains("open_shop|6", counts);
        Assert.Equal("mcovqf|5", (string)run.Prefs["AdjustUniqueData"]);
        Assert.Equal(today.AddDays(-2).ToShortDateString() + "|" + today.ToShortDateString(), (string)run.Prefs["AdjustLoginInfo"]);
    }

    private const string ServerSave = "{\"Coins_Server\":800,\"Star_Server\":7,\"CastleMissionProgress\":1002,\"FinishedStageCount\":1}";

    // At start the game signs in with its stored token and merges the server's save: the server
    // wins for stars it disagrees on, coins that only differ by the unsent local change stay, the
    // newer mission progress and finished stages are taken (the stages saved for a start without the
    // server); a purchase then uploads with the "saving" indicator.
    [Fact]
    public void CloudSaveMergesAndUploads() => FreshGame.Run(typeof(EconomyTests), nameof(MergeAndUpload));

    private static void MergeAndUpload()
    {
        StoreBilling.TestPaid = true;
        CloudServer.TestSaves["t1"] = ServerSave;
        string data = PlayerRun.Data("{\"kiitoken\":\"t1\",\"UserDataStar\":3,\"Coins\":850,\"UserDataCoin_LocalChange\":50,\"NewPlayerCoin\":1}");
        PlayerRun run = PlayerRun.Start(@"frames 10
show NGUIRootUI/TopAnchor/UICloudConnect
click NGUIRootUI/CenterAnchor/UILogin/LoginBtn
frames 60
show NGUIRootUI/CenterAnchor/UIHud
" + PlayerRun.Named + @"click NGUIRootUI/CenterAnchor/UIMission/CloseBtn
frames 30
click NGUIRootUI/CenterAnchor/UIHud/AddCoinBtn
frames 10
click NGUIRootUI/CenterAnchor/UIStore/CoinItem/BuyBtn
frames 5
show NGUIRootUI/TopAnchor/UICloudConnect
wait 3
show NGUIRootUI/TopAnchor
", data);
        Assert.Contains("Connected", run.ShownAfter("frames 10"));
        string hud = run.ShownAfter("frames 60");
        Assert.Contains("StarNum [UILabel text=\"7\"]", hud);
        Assert.Contains("CoinNum [UILabel text=\"850\"]", hud);
        Assert.Matches("Syncing \\[.*UISprite spriteName=\"pic-netindicater-save\"\\]", run.ShownAfter("frames 5"));
        Assert.DoesNotContain("UICloudConnect", run.ShownAfter("wait 3"));
        Assert.Equal(2, (int)run.Prefs["CastleMissionMajorProgress"]);
        Assert.Equal(1, (int)run.Prefs["FinishedStageCount"]);
        Assert.Equal(7, (int)run.Prefs["UserDataStar"]);
        Assert.Equal(1850, (int)run.Prefs["Coins"]);
        Assert.Equal(0, (int)run.Prefs["UserDataCoin_LocalChange"]);
    }

    // Clearing the user data (a sign-out) also drops the stored unsent item changes, so a restart
    // does not bring them back into the next merge.
    [Fact]
    public void ClearedUserDataDropsTheUnsentItemChanges() => FreshGame.Run(typeof(EconomyTests), nameof(ClearUserData));

    private static void ClearUserData()
    {
        FreshGame.Start("{\"UserDataItem_LocalChange\":\"0|-2\"}");
        UserData.Singleton.ClearData();
        Assert.Equal(string.Empty, DB.GetString("UserDataItem_LocalChange"));
    }

    // The cloud keeps the save between runs: another device signed in with the same token gets the level won on the first.
    [Fact]
    public void ProgressOfOneDeviceIsMergedOnAnother()
    {
        PlayerRun first = PlayerRun.Start(PlayerRun.ToMap + BoardTests.Start + BoardTests.Moves(BoardTests.WinLevel1)
            + "frames 400\n" + BoardTests.Rated + "click NGUIRootUI/CenterAnchor/UIStageWin/CloseBtn\nframes 300\n");
        PlayerRun second = first.OnAnotherDevice(PlayerRun.Login + "show NGUIRootUI/CenterAnchor/UIHud\n");
        Assert.Contains("StageNum [UILabel text=\"2\"]", second.ShownAfter("frames 60"));
        Assert.Contains("CoinNum [UILabel text=\"2037\"]", second.ShownAfter("frames 60"));
    }

    // The developer panel's clear of the server save reaches another device, also for the values that go
    // back to where the save began after an upload (the update reply is the server copy that the next one diffs).
    [Fact]
    public void ClearedServerSaveReachesAnotherDevice()
    {
        PlayerRun first = PlayerRun.Start(PlayerRun.ToMap.Replace("Kitty", PlayerRun.Developer) + @"click NGUIRootUI/CenterAnchor/UIHud/TestBtn
click NGUIRootUI/CenterAnchor/UITest/TestAddStar10Btn
type NGUIRootUI/CenterAnchor/UITest/LevelInput 2
click NGUIRootUI/CenterAnchor/UITest/TestJumpBtn
click NGUIRootUI/CenterAnchor/UITest/TestSyncServerDataBtn
wait 1
click NGUIRootUI/CenterAnchor/UITest/TestClearServerDataBtn
frames 5
click NGUIRootUI/CenterAnchor/UIMessageBox/LeftBtn
wait 1
");
        PlayerRun second = first.OnAnotherDevice(PlayerRun.Login + "show NGUIRootUI/CenterAnchor/UIHud\n");
        string hud = second.ShownAfter("frames 60");
        Assert.Contains("StarNum [UILabel text=\"0\"]", hud);
        Assert.Contains("StageNum [UILabel text=\"1\"]", hud);
    }

    // A device signed in as a named player keeps the name for a start without the server: no name
    // window, and the settings' name window holds it.
    [Fact]
    public void SignedInDeviceKeepsTheNameWithoutTheServer()
    {
        PlayerRun first = PlayerRun.Start(PlayerRun.ToMap.Replace("Kitty", "Tabby"));
        PlayerRun second = first.OnAnotherDevice(PlayerRun.Login);
        FreshGame.Run(typeof(EconomyTests), nameof(StartWithoutTheServer), second.Prefs.ToString());
    }

    private static void StartWithoutTheServer(string prefsJson)
    {
        FreshGame.Start(prefsJson);
        Player.Click("NGUIRootUI/CenterAnchor/UIHud/SettingBtn");
        Player.Frames(10);
        Player.Click("NGUIRootUI/CenterAnchor/UISetting/ChangeNameBtn");
        Player.Frames(10);
        Assert.Contains("NameTxt [UIInput value=\"Tabby\"]", Player.Show("NGUIRootUI/CenterAnchor/UIChangeName"));
    }

    // With the server down the indicator offers a reconnect, and a purchase keeps its coins as an
    // unsent change for the next upload.
    [Fact]
    public void ServerDownKeepsChangesForLater() => FreshGame.Run(typeof(EconomyTests), nameof(BuyWithServerDown));

    private static void BuyWithServerDown()
    {
        StoreBilling.TestPaid = true;
        CloudServer.TestDown = true;
        PlayerRun run = PlayerRun.Start(@"frames 10
show NGUIRootUI/TopAnchor/UICloudConnect
click NGUIRootUI/CenterAnchor/UILogin/LoginBtn
frames 60
" + PlayerRun.Named + @"click NGUIRootUI/CenterAnchor/UIMission/CloseBtn
frames 30
click NGUIRootUI/CenterAnchor/UIHud/AddCoinBtn
frames 11
click NGUIRootUI/CenterAnchor/UIStore/CoinItem/BuyBtn
");
        Assert.Contains("ConnectFailedBtn", run.ShownAfter("frames 10"));
        Assert.Equal(3000, (int)run.Prefs["Coins"]);
        Assert.Equal(3000, (int)run.Prefs["UserDataCoin_LocalChange"]);
    }

    // Signing in from the settings finds the account's save on the server: the dialog tells of
    // the downloaded progress and OK reloads the map with it.
    [Fact]
    public void SocialSignInDownloadsTheAccountsSave() => FreshGame.Run(typeof(EconomyTests), nameof(SignIn));

    private static void SignIn()
    {
        SocialSignIn.TestAccountId = "fb1";
        CloudServer.TestSaves["fb1"] = ServerSave;
        FreshGame.Start("{\"StageAvailableCount\":2,\"FinishedStageCount\":1,\"Coins\":300}", cloud: true);
        Player.Back();
        Player.Frames(10);
        Player.Click("NGUIRootUI/CenterAnchor/UIHud/SettingBtn");
        Player.Frames(10);
        Player.Click("NGUIRootUI/CenterAnchor/UISetting/FacebookBtn");
        Player.Frames(11);
        string dialog = Player.Show("NGUIRootUI/CenterAnchor/UISocialLoginConnect");
        Assert.Contains("IntroduceLabel [UILabel text=\"Your progress is back: level 2\"]", dialog);
        Assert.Contains("FBState [UISprite spriteName=\"connectFBState1\"]", dialog);
        int ok = FreshGame.Output.Length;
        Player.Click("NGUIRootUI/CenterAnchor/UISocialLoginConnect/OKBtn");
        Player.Frames(61);
        string map = Player.Show("NGUIRootUI/CenterAnchor/UIHud");
        Assert.Contains("CoinNum [UILabel text=\"800\"]", map);
        Assert.Contains("StarNum [UILabel text=\"7\"]", map);
        Assert.Contains("Audio: music MapMusic", FreshGame.Output.Substring(ok));
    }

    // A refused social sign-in ends in the failure dialog and changes nothing.
    [Fact]
    public void RefusedSocialSignInShowsFailure()
    {
        PlayerRun run = PlayerRun.Start(@"frames 10
click NGUIRootUI/CenterAnchor/UILogin/FacebookBtn
frames 11
show NGUIRootUI/CenterAnchor
");
        string shown = run.ShownAfter("frames 11");
        Assert.Contains("IntroduceLabel [UILabel text=\"WaitConnectSocialFaile\"]", shown);
        Assert.Contains("FBState [UISprite spriteName=\"connectFBState2\"]", shown);
        Assert.Contains("FacebookBtn", shown);
    }

    // Winning a comment stage (level 1) opens the rating panel, whose OK waits for a star; after five stars the next
    // win asks for a store review instead of an interstitial, and yes opens the RateUrl setting's page. Fewer stars ask for none.
    [Fact]
    public void FiveStarRatingAsksForTheStoreReviewAtTheNextWin()
    {
        const string rate = "NGUIRootUI/BottomAnchor/UICommentStar";
        string script = PlayerRun.ToMap + BoardTests.Start + BoardTests.Moves(BoardTests.WinLevel1) + "frames 400\nclick " + rate + "/OKBtn\nshow NGUIRootUI/BottomAnchor\n"
            + "click " + rate + "/StarN\nclick " + rate + "/OKBtn\nclick NGUIRootUI/CenterAnchor/UIStageWin/CloseBtn\nframes 300\n"
            + "click NGUIRootUI/CenterAnchor/UIDailyRewards/OKBtn\nframes 200\n" + BoardTests.Play + BoardTests.Moves(BoardTests.WinLevel2) + "frames 400\nshow NGUIRootUI/CenterAnchor\n";
        PlayerRun five = PlayerRun.Start(script.Replace("StarN", "Star5") + "click NGUIRootUI/CenterAnchor/UIMessageBoxConfirm/MidBtn\n");
        Assert.Contains("UICommentStar", five.ShownAfter("click " + rate + "/OKBtn"));
        Assert.Contains("GA: design Comment:Star5", five.Output);
        Assert.Contains("MessageLabel [UILabel text=\"GoToCommentText\"]", five.Output.Substring(five.Output.LastIndexOf("> show")));
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.game", five.Output);
        Assert.DoesNotContain("SDKAgent.showInterstitial(success)", five.Output);
        Assert.Equal(1, (int)five.Prefs["UICommentHasGoToStore"]);
        Assert.Null(five.Prefs["UICommentGoToStore"]);

        PlayerRun three = PlayerRun.Start(script.Replace("StarN", "Star3"));
        Assert.DoesNotContain("GoToCommentText", three.Output);
        Assert.Contains("SDKAgent.showInterstitial(success)", three.Output);
    }
}
