using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

// Coins, hearts, the shop, ads, rating, analytics, the cloud save and social sign-in.
public class EconomyTests
{
    private const string ToMap = "frames 10\nclick NGUIRootUI/CenterAnchor/UILogin/LoginBtn\nframes 60\n";

    // The player as PlayerRun runs it, but in this process and in an assembly context of its own (so
    // the game's statics start afresh), after `hooks` set the stand-ins' test switches there. A script
    // line "call Type.Member..." reads those properties and calls those methods of the game, for entry
    // points no click reaches.
    private static PlayerRun RunWith(string script, Action<Func<string, Type>> hooks, string dataDir = null)
    {
        FreshContext context = new FreshContext();
        Assembly player = context.LoadFromAssemblyPath(typeof(Program).Assembly.Location);
        Assembly stubs = context.LoadFromAssemblyPath(typeof(UnityEngine.GameObject).Assembly.Location);
        Assembly game = context.LoadFromAssemblyPath(typeof(LocalUser).Assembly.Location);
        Func<string, Type> type = name => stubs.GetType(name) ?? game.GetType(name, true);
        hooks(type);
        PlayerRun run = new PlayerRun { DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "castle-" + Guid.NewGuid().ToString("N")) };
        TextWriter console = Console.Out;
        TextReader input = Console.In;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new ScriptReader(script, type, output));
        try
        {
            string[] args = { "--data", run.DataDir };
            player.GetType("Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }
        finally
        {
            Console.SetOut(console);
            Console.SetIn(input);
        }
        run.Output = output.ToString();
        Assert.DoesNotContain("Exception", run.Output);
        Assert.DoesNotContain("error:", run.Output);
        return run;
    }

    private sealed class FreshContext : AssemblyLoadContext
    {
        public FreshContext() : base(true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            string file = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return File.Exists(file) ? LoadFromAssemblyPath(file) : null;
        }
    }

    private sealed class ScriptReader : TextReader
    {
        private readonly Queue<string> m_lines;
        private readonly Func<string, Type> m_type;
        private readonly TextWriter m_output;

        public ScriptReader(string script, Func<string, Type> type, TextWriter output)
        {
            m_lines = new Queue<string>(script.Replace("\r", "").Split('\n'));
            m_type = type;
            m_output = output;
        }

        public override string ReadLine()
        {
            while (m_lines.Count > 0 && m_lines.Peek().StartsWith("call "))
            {
                string line = m_lines.Dequeue();
                m_output.WriteLine("> " + line);
                try
                {
                    Call(line.Substring(5).Split('.'));
                }
                catch (Exception e)
                {
                    // As the player reports a failed command.
                    m_output.WriteLine("error: " + e);
                }
            }
            return m_lines.Count > 0 ? m_lines.Dequeue() : null;
        }

        // Properties are read, methods (with a type argument as Name<Type>) called without arguments.
        private void Call(string[] path)
        {
            Type type = m_type(path[0]);
            object target = null;
            foreach (string member in path.Skip(1))
            {
                BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
                PropertyInfo property = type.GetProperty(member, flags);
                if (property != null)
                {
                    target = property.GetValue(target);
                }
                else
                {
                    string[] generic = member.Split('<', '>');
                    MethodInfo method = type.GetMethod(generic[0], flags);
                    if (generic.Length > 1)
                    {
                        method = method.MakeGenericMethod(m_type(generic[1]));
                    }
                    target = method.Invoke(target, null);
                }
                type = target?.GetType();
            }
        }
    }

    // Sets an entry of a stand-in's test hook table (a static dictionary field) in the fresh context.
    private static void Set(Func<string, Type> type, string typeName, string field, string key, object value)
    {
        ((IDictionary)type(typeName).GetField(field).GetValue(null))[key] = value;
    }

    private static void Paid(Func<string, Type> type)
    {
        type("StandIn.Billing.StoreBilling").GetField("TestPaid").SetValue(null, true);
    }

    private static void VideoReady(Func<string, Type> type)
    {
        Set(type, "UnityEngine.AndroidJavaObject", "TestAnswers", "com.magicseven.lib.SDKAgent.hasVideo", true);
    }

    private static string Seed(string json)
    {
        string dir = Path.Combine(Path.GetTempPath(), "castle-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), json);
        return dir;
    }

    private static long UnixNow
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }

    // J9: with a video ready the HUD offers it once a day; watching it gives 50 coins and the music
    // comes back when the app resumes.
    [Fact]
    public void HudVideoGivesCoinsOnceADay()
    {
        PlayerRun run = RunWith(ToMap + @"show NGUIRootUI/CenterAnchor/UIHud
click NGUIRootUI/CenterAnchor/UIHud/VideoAdsBtn
wait 2
show NGUIRootUI/CenterAnchor/UIHud
pause
resume
", VideoReady);
        Assert.Contains("VideoAdsBtn", run.ShownAfter("frames 60"));
        string after = run.ShownAfter("wait 2");
        Assert.DoesNotContain("VideoAdsBtn", after);
        Assert.Contains("CoinNum [UILabel text=\"50\"]", after);
        Assert.Equal(50, (int)run.Prefs["Coins"]);
        Assert.Contains("Audio: music MapMusic", run.Output.Substring(run.Output.IndexOf("> resume")));
    }

    // J9: the mission board's video row allows five videos a day, each followed by a 30-minute wait.
    [Fact]
    public void MissionBoardVideoLimits()
    {
        string today = DateTime.Now.ToShortDateString();
        string data = Seed("{\"CastleMissionMajorProgress\":2,\"WatchVideoDate\":\"" + today + "\",\"WatchVideoCount\":4}");
        PlayerRun run = RunWith(ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/MissionBtn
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
", VideoReady, data);
        Assert.Contains("FreeRewadDesc", run.ShownAfter("frames 30"));
        // Watched: the coins come, the row waits.
        Assert.DoesNotContain("FreeRewadDesc", run.ShownAfter("frames 5"));
        Assert.Equal(50, (int)run.Prefs["Coins"]);
        Assert.Equal(5, (int)run.Prefs["WatchVideoCount"]);
        // The fifth of the day was the last.
        string reopened = run.Output.Substring(run.Output.LastIndexOf("> show"));
        Assert.DoesNotContain("AdItem", reopened);
    }

    // J25: the HUD's coin button opens the shop; a paid pack credits its coins, is uploaded to the
    // cloud save and removes the ads.
    [Fact]
    public void CoinShopCreditsAPaidPack()
    {
        PlayerRun run = RunWith(ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/AddCoinBtn
frames 10
show NGUIRootUI/CenterAnchor/UIStore
click NGUIRootUI/CenterAnchor/UIStore/CoinItem/BuyBtn
wait 2
show NGUIRootUI/CenterAnchor/UIHud
", Paid);
        string store = run.ShownAfter("frames 10");
        Assert.Contains("CoinNum [UILabel text=\"1000\"]", store);
        Assert.Contains("Price [UILabel text=\"$0.99\"]", store);
        Assert.Contains("Pic [UISprite spriteName=\"BankGlod-1\"]", store);
        Assert.Contains("Price [UILabel text=\"$9.99\"]", store);
        Assert.Contains("CoinNum [UILabel text=\"1000\"]", run.ShownAfter("wait 2"));
        Assert.Equal(1000, (int)run.Prefs["Coins"]);
        Assert.Equal(99, (int)run.Prefs["PurchaseInTotal"]);
        Assert.Equal(1, (int)run.Prefs["AdsRemoved"]);
        Assert.Contains("hideBanner", run.Output);
        // Uploaded: the pending coin change is settled.
        Assert.Contains("Post code:201  http://127.0.0.1:8765/api/apps/castle-app/users/me/buckets/UserData/objects", run.Output);
        Assert.Equal(0, (int)run.Prefs["UserDataCoin_LocalChange"]);
    }

    // J25: an unpaid purchase credits nothing and leaves the ads on.
    [Fact]
    public void UnpaidPurchaseCreditsNothing()
    {
        PlayerRun run = PlayerRun.Start(ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/AddCoinBtn
frames 10
click NGUIRootUI/CenterAnchor/UIStore/CoinItem/BuyBtn
wait 2
show NGUIRootUI/CenterAnchor/UIHud
");
        Assert.Contains("Billing: g7_cpba1711010.coins1000.99 unpaid", run.Output);
        Assert.Contains("CoinNum [UILabel text=\"0\"]", run.ShownAfter("wait 2"));
        Assert.Null(run.Prefs["Coins"]);
        Assert.Null(run.Prefs["AdsRemoved"]);
        Assert.DoesNotContain("hideBanner", run.Output);
    }

    // J26: with no hearts left, playing opens the hearts window with the time to the next heart;
    // refilling for 100 coins fills all five and offers to play.
    [Fact]
    public void OutOfHeartsRefillsForCoins()
    {
        string data = Seed("{\"HeartCount\":0,\"HeartTime\":" + (UnixNow - 100) + ",\"Coins\":150}");
        PlayerRun run = PlayerRun.Start(ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/PlayBtn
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

    // J26: hearts come back one per 30 minutes; short of coins, the refill opens the shop instead.
    [Fact]
    public void HeartsRecoverAndRefillNeedsCoins()
    {
        long started = UnixNow - 3700;
        string data = Seed("{\"HeartCount\":2,\"HeartTime\":" + started + ",\"Coins\":50}");
        PlayerRun run = PlayerRun.Start(ToMap + @"wait 2
show NGUIRootUI/CenterAnchor/UIHud/TopLeft
click NGUIRootUI/CenterAnchor/UIHud/AddHeartBtn
frames 5
click NGUIRootUI/CenterAnchor/UINoMoreHearts/FullHeartBtn
frames 6
show NGUIRootUI/CenterAnchor
", data);
        string hud = run.ShownAfter("wait 2");
        Assert.Contains("HeartNum [UILabel text=\"4\"]", hud);
        Assert.Contains("HeartTime [UILabel text=\"28:", hud);
        Assert.Equal(started + 3600, (long)run.Prefs["HeartTime"]);
        Assert.Contains("UIStore", run.ShownAfter("frames 6"));
        Assert.Equal(4, (int)run.Prefs["HeartCount"]);
        Assert.Equal(50, (int)run.Prefs["Coins"]);
    }

    // J33: pausing a level shows an interstitial, unless the ads were removed (saved by a purchase).
    [Fact]
    public void PauseShowsAnInterstitialUnlessAdsRemoved()
    {
        const string pause = ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/PlayBtn
frames 10
click NGUIRootUI/CenterAnchor/UIStageInfo/PlayBtn
frames 60
click NGUIRootUI/RightAnchor/UIGameMenu/PauseBtn
";
        Assert.Contains("SDKAgent.showInterstitialGift(pause)", PlayerRun.Start(pause).Output);
        Assert.DoesNotContain("showInterstitialGift", PlayerRun.Start(pause, Seed("{\"AdsRemoved\":1}")).Output);
    }

    // J32: counters are kept and saved, and the event for the exact count reached is sent: a third
    // day in a row, the fifth opening of the shop (a once-only event).
    [Fact]
    public void AnalyticsCountsAndSendsEvents()
    {
        DateTime today = DateTime.Now.Date;
        string data = Seed("{\"AdjustLoginInfo\":\"" + today.AddDays(-2).ToShortDateString() + "|" + today.AddDays(-1).ToShortDateString()
            + "\",\"AdjustCount\":\"open_shop|4\"}");
        PlayerRun run = PlayerRun.Start(ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/AddCoinBtn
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

    private const string ServerSave = "{\"Coins_Server\":800,\"Star_Server\":7,\"CastleMissionProgress\":1002}";

    // J28: at start the game signs in with its stored token and merges the server's save: the server
    // wins for stars it disagrees on, coins that only differ by the unsent local change stay, the
    // newer mission progress is taken; a purchase then uploads with the "saving" indicator.
    [Fact]
    public void CloudSaveMergesAndUploads()
    {
        string data = Seed("{\"kiitoken\":\"t1\",\"UserDataStar\":3,\"Coins\":850,\"UserDataCoin_LocalChange\":50}");
        PlayerRun run = RunWith(@"frames 10
show NGUIRootUI/TopAnchor/UICloudConnect
click NGUIRootUI/CenterAnchor/UILogin/LoginBtn
frames 60
show NGUIRootUI/CenterAnchor/UIHud
click NGUIRootUI/CenterAnchor/UIHud/AddCoinBtn
frames 10
click NGUIRootUI/CenterAnchor/UIStore/CoinItem/BuyBtn
frames 5
show NGUIRootUI/TopAnchor/UICloudConnect
wait 3
show NGUIRootUI/TopAnchor
", type =>
        {
            Paid(type);
            Set(type, "StandIn.Cloud.CloudServer", "TestSaves", "t1", ServerSave);
        }, data);
        Assert.Contains("Connected", run.ShownAfter("frames 10"));
        string hud = run.ShownAfter("frames 60");
        Assert.Contains("StarNum [UILabel text=\"7\"]", hud);
        Assert.Contains("CoinNum [UILabel text=\"850\"]", hud);
        Assert.Contains("Syncing [TweenPosition, UISprite spriteName=\"pic-netindicater-save\"]", run.ShownAfter("frames 5"));
        Assert.DoesNotContain("UICloudConnect", run.ShownAfter("wait 3"));
        Assert.Equal(2, (int)run.Prefs["CastleMissionMajorProgress"]);
        Assert.Equal(7, (int)run.Prefs["UserDataStar"]);
        Assert.Equal(1850, (int)run.Prefs["Coins"]);
        Assert.Equal(0, (int)run.Prefs["UserDataCoin_LocalChange"]);
    }

    // J28: with the server down the indicator offers a reconnect, and a purchase keeps its coins as an
    // unsent change for the next upload.
    [Fact]
    public void ServerDownKeepsChangesForLater()
    {
        PlayerRun run = RunWith(@"frames 10
show NGUIRootUI/TopAnchor/UICloudConnect
click NGUIRootUI/CenterAnchor/UILogin/LoginBtn
frames 60
click NGUIRootUI/CenterAnchor/UIHud/AddCoinBtn
frames 11
click NGUIRootUI/CenterAnchor/UIStore/CoinItem/BuyBtn
", type =>
        {
            Paid(type);
            type("StandIn.Cloud.CloudServer").GetField("TestDown").SetValue(null, true);
        });
        Assert.Contains("ConnectFailedBtn", run.ShownAfter("frames 10"));
        Assert.Equal(1000, (int)run.Prefs["Coins"]);
        Assert.Equal(1000, (int)run.Prefs["UserDataCoin_LocalChange"]);
    }

    // J29: signing in from the settings finds the account's save on the server: the dialog tells of
    // the downloaded progress and OK reloads the map with it; signing out wipes the local progress.
    [Fact]
    public void SocialSignInDownloadsAndSignOutWipes()
    {
        string data = Seed("{\"StageAvailableCount\":2,\"FinishedStageCount\":1,\"Coins\":300}");
        PlayerRun run = RunWith(ToMap + @"back
frames 10
click NGUIRootUI/CenterAnchor/UIHud/SettingBtn
frames 10
click NGUIRootUI/CenterAnchor/UISetting/FacebookBtn
frames 11
show NGUIRootUI/CenterAnchor/UISocialLoginConnect
click NGUIRootUI/CenterAnchor/UISocialLoginConnect/OKBtn
frames 61
show NGUIRootUI/CenterAnchor/UIHud
call SocialLoginManager.Instance.LogOut
frames 12
click NGUIRootUI/CenterAnchor/UISocialLoginConnect/OKBtn
frames 62
show NGUIRootUI/CenterAnchor
", type =>
        {
            type("StandIn.Social.SocialSignIn").GetField("TestAccountId").SetValue(null, "fb1");
            Set(type, "StandIn.Cloud.CloudServer", "TestSaves", "fb1", ServerSave);
        }, data);
        string dialog = run.ShownAfter("frames 11");
        Assert.Contains("IntroduceLabel [UILabel text=\"LoginSuccessProgressDownloaded\"]", dialog);
        Assert.Contains("FBState [UISprite spriteName=\"connectFBState1\"]", dialog);
        string map = run.ShownAfter("frames 61");
        Assert.Contains("CoinNum [UILabel text=\"800\"]", map);
        Assert.Contains("StarNum [UILabel text=\"7\"]", map);
        Assert.Contains("Audio: music MapMusic", run.Output.Substring(run.Output.IndexOf("OKBtn")));
        // Signed out: local progress wiped, shown once OK reloads the map.
        string wiped = run.ShownAfter("frames 62");
        Assert.Contains("CoinNum [UILabel text=\"0\"]", wiped);
        Assert.Contains("StarNum [UILabel text=\"0\"]", wiped);
        Assert.Equal(0, (int)run.Prefs["StageAvailableCount"]);
        Assert.Equal(0, (int)run.Prefs["Coins"]);
    }

    // J29: a refused social sign-in ends in the failure dialog and changes nothing.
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

    // J27: the rating panel (as a win on a comment stage opens it) enables OK once a star is picked;
    // five stars mark the store review for the next win.
    [Fact]
    public void FiveStarRatingLeadsToTheStore()
    {
        PlayerRun run = RunWith(ToMap + @"call UIWindowManager.Singleton.GetUIWindow<UICommentStar>.ShowWindow
frames 5
click NGUIRootUI/BottomAnchor/UICommentStar/OKBtn
show NGUIRootUI/BottomAnchor
click NGUIRootUI/BottomAnchor/UICommentStar/Star5
click NGUIRootUI/BottomAnchor/UICommentStar/OKBtn
frames 6
show NGUIRootUI/BottomAnchor
", type => { });
        Assert.Contains("UICommentStar", run.ShownAfter("frames 5"));
        Assert.DoesNotContain("UICommentStar", run.ShownAfter("frames 6"));
        Assert.Contains("GA: design Comment:Star5", run.Output);
        Assert.Equal(1, (int)run.Prefs["UICommentGoToStore"]);
    }

    // J27: after a five-star rating, the next win (UIStageWin as the level's end shows it) asks for a
    // store review instead of an interstitial; yes opens the rate link and is remembered.
    [Fact]
    public void WinAfterFiveStarsOpensTheStoreReview()
    {
        PlayerRun run = RunWith(ToMap + @"click NGUIRootUI/CenterAnchor/UIHud/PlayBtn
frames 10
click NGUIRootUI/CenterAnchor/UIStageInfo/PlayBtn
frames 60
call UIWindowManager.Singleton.GetUIWindow<UIStageWin>.ShowWindow
frames 5
show NGUIRootUI/CenterAnchor/UIMessageBoxConfirm
click NGUIRootUI/CenterAnchor/UIMessageBoxConfirm/MidBtn
", type => { }, Seed("{\"UICommentGoToStore\":1}"));
        Assert.Contains("MessageLabel [UILabel text=\"GoToCommentText\"]", run.ShownAfter("frames 5"));
        Assert.Contains("OpenURL: ", run.Output.Substring(run.Output.IndexOf("> click NGUIRootUI/CenterAnchor/UIMessageBoxConfirm/MidBtn")));
        Assert.DoesNotContain("showInterstitialGift(success)", run.Output);
        Assert.Equal(1, (int)run.Prefs["UICommentHasGoToStore"]);
        Assert.Null(run.Prefs["UICommentGoToStore"]);
    }
}
