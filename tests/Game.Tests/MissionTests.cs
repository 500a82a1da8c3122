/*
 * Drives the castle mission flow in two ways. Scripted runs go through PlayerRun, which plays a
 * text script of clicks, frames, waits and show commands and returns the printed UI trees, the log
 * output and the saved prefs. In-process runs go through FreshGame.Run, which executes one private
 * static method of this class in a fresh game; that method drives Player directly and reads
 * managers such as BuildingManager and CastleMissionManager. Seeded JSON prefs set the starting
 * progress, stars and coins, and a second run on the first run's data directory checks what was
 * saved. StoryForm has to be called before the click that plays the story it shapes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Chapter missions, collection album, memory puzzle, selection quiz, buildings, rewards.
// Stories are the host's empty story; the in-process tests give a story its own actions, which its FSM plays.
public class MissionTests
{
    /// <summary>
    /// Opens the mission window from the map: a click on the HUD button, then 30 frames for the
    /// window to appear. The string ends in a newline so further script lines can be appended
    /// directly.
    /// </summary>
    private const string ToMissions = PlayerRun.ToMap + "click NGUIRootUI/CenterAnchor/UIHud/MissionBtn\nframes 30\n";
    /// <summary>
    /// Action button of the mission board's list row; scripts put "click " in front of it, so the
    /// path is written only once.
    /// </summary>
    private const string Row = "NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/Item/ActionBtn";

    // A mission's stars fly off the HUD and are spent, its story plays and ends, and the mission window comes back
    // with the next mission; two in turn, and the progress is still there at the next start.
    [Fact]
    public void SpendingStarsOnMissionsPlaysTheirStoriesAndKeepsTheProgress()
    {
        // Script: spend stars on the current mission, wait 3 seconds for its story to end, print
        // the mission window, spend on the next mission, wait 6 seconds and print the whole
        // centre. The seed gives 5 stars and sets the local-change key to the same value.
        PlayerRun run = PlayerRun.Start(ToMissions + "click " + Row + "\nwait 3\nshow NGUIRootUI/CenterAnchor/UIMission\nclick " + Row + "\nwait 6\nshow NGUIRootUI/CenterAnchor\n",
            PlayerRun.Data("{\"UserDataStar\": 5, \"UserDataStar_LocalChange\": 5}"));
        // ShownAfter returns the printed tree from the first show that follows the named script
        // line. Here that is the board after the first story, already offering the following
        // mission.
        string board = run.ShownAfter("wait 3");
        Assert.Contains("Photo [UISprite spriteName=\"MissionChapter1\"]", board);
        Assert.Contains("ProgressTxt [UILabel text=\"14%\"]", board);
        Assert.Contains("DescTxt [UILabel text=\"MissionDesc1-1-2\"]", board);
        Assert.Contains("TypeIcon [UISprite spriteName=\"Star\"]", board);
        // NumTxt is the star cost of the mission now on offer.
        Assert.Contains("NumTxt [UILabel text=\"1\"]", board);
        string next = run.ShownAfter("wait 6");
        Assert.Contains("DescTxt [UILabel text=\"MissionDesc1-2-1\"]", next);
        // Seeded with 5 stars and showing 4 after both missions, so the two missions together
        // spent one star.
        Assert.Contains("StarNum [UILabel text=\"4\"]", next);
        // The star flight's closing sound and the analytics event for the finished mission appear
        // only in the log output, not in the UI tree.
        Assert.Contains("Audio: play 30StarFlyEnd", run.Output);
        Assert.Contains("GA: design Mission:Finish1-102", run.Output);
        // The seed has no progress key, so the saved value of 2 comes entirely from the two
        // finished missions.
        Assert.Equal(2, (int)run.Prefs["CastleMissionMajorProgress"]);

        // A second start on the same data directory logs in and opens the window without spending
        // anything. The next mission and 4 stars can therefore only come from what the first run
        // saved.
        string again = PlayerRun.Start(PlayerRun.Login + "click NGUIRootUI/CenterAnchor/UIHud/MissionBtn\nframes 30\nshow NGUIRootUI/CenterAnchor\n", run.DataDir).ShownAfter("frames 30");
        Assert.Contains("DescTxt [UILabel text=\"MissionDesc1-2-1\"]", again);
        Assert.Contains("StarNum [UILabel text=\"4\"]", again);
    }

    // With too few stars nothing is spent; the prompt's Play opens the newest stage.
    [Fact]
    public void TooFewStarsOffersTheNewestStage()
    {
        // The seed marks only mission 101 as finished and gives no stars. The row click therefore
        // brings up the no-more-star prompt, and the prompt's Play button is pressed in the same
        // script.
        PlayerRun run = PlayerRun.Start(ToMissions + "click " + Row + "\nframes 30\nshow NGUIRootUI/CenterAnchor\n"
            + "click NGUIRootUI/CenterAnchor/UINoMoreStar/PlayBtn\nframes 30\nshow NGUIRootUI/CenterAnchor\n",
            PlayerRun.Data("{\"CastleMissionFinished\": \"101\"}"));
        // Both show commands follow a "frames 30" line; ShownAfter("frames 30") takes the first of
        // them, the one printed with the prompt open.
        Assert.Contains("UINoMoreStar", run.ShownAfter("frames 30"));
        // Keyed on the Play click instead of a frames line, so this picks the second print, taken
        // after the prompt closed.
        string stage = run.ShownAfter("click NGUIRootUI/CenterAnchor/UINoMoreStar/PlayBtn");
        Assert.DoesNotContain("UINoMoreStar", stage);
        Assert.Contains("UIStageInfo", stage);
        // No finish event at all in the output: the declined mission was never completed.
        Assert.DoesNotContain("Mission:Finish", run.Output);
    }

    // A timed mission counts down after its stars are spent; skipping it costs its coins, or opens the store when short.
    [Fact]
    public void TimedMissionIsSkippedForCoinsOrOpensTheStore()
    {
        // Spends stars to start the timed mission, waits, reopens the window and prints the list,
        // then clicks the row again to skip. "frames 31" and "frames 32" differ from the "frames
        // 30" inside ToMissions, so ShownAfter can name each one alone.
        string script = ToMissions + "click " + Row + "\nwait 3\nclick NGUIRootUI/CenterAnchor/UIHud/MissionBtn\nframes 31\n"
            + "show NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List\nclick " + Row + "\nframes 32\nshow NGUIRootUI/CenterAnchor\n";
        // COINS is a placeholder replaced per run, so the rich and poor runs share one seed. The
        // coin count and its local-change key always get the same value.
        string seed = "{\"CastleMissionMajorProgress\": 4, \"UserDataStar\": 5, \"UserDataStar_LocalChange\": 5, \"Coins\": COINS, \"UserDataCoin_LocalChange\": COINS, \"NewPlayerCoin\": 1}";
        PlayerRun rich = PlayerRun.Start(script, PlayerRun.Data(seed.Replace("COINS", "500")));
        string row = rich.ShownAfter("frames 31");
        // Either value is accepted because a second may pass between spending the stars and
        // printing the row.
        Assert.Matches("Time \\[UILabel text=\"00:0(0:59|1:00)\"\\]", row);
        Assert.Contains("ActionTxt [UILabel text=\"Finish\"]", row);
        Assert.Contains("TypeIcon [UISprite spriteName=\"Coin\"]", row);
        Assert.Contains("NumTxt [UILabel text=\"100\"]", row);
        Assert.Contains("GA: design Mission:Finish1-401", rich.Output);
        // 500 coins minus the 100-coin skip price shown on the row gives 400, both on the HUD and
        // in the saved prefs.
        Assert.Contains("CoinNum [UILabel text=\"400\"]", rich.ShownAfter("frames 32"));
        Assert.Equal(400, (int)rich.Prefs["Coins"]);

        // With 50 coins, below the 100 price, the second click opens the store. No finish event is
        // logged and the saved coins stay at 50.
        PlayerRun poor = PlayerRun.Start(script, PlayerRun.Data(seed.Replace("COINS", "50")));
        Assert.Contains("UIStore", poor.ShownAfter("frames 32"));
        Assert.DoesNotContain("Mission:Finish1-401", poor.Output);
        Assert.Equal(50, (int)poor.Prefs["Coins"]);
    }

    // A wrong answer costs the mission's stars and stays greyed; the right one finishes the mission.
    // Each answer's story ends and gives the mission window back, the second with the next mission.
    [Fact]
    public void SelectionQuizWrongAnswerCostsStarsRightAnswerFinishes()
    {
        // Common prefix of the answer buttons; appending "0/SelBtn" or "1/SelBtn" picks Child0 or
        // Child1.
        string answer = "NGUIRootUI/CenterAnchor/UIMissionSelect/Answer/3A/Child";
        // Seeded at progress 2 with 5 stars. The script picks Child0 first, which is the wrong
        // answer, then reopens the window and the quiz, prints it, picks Child1, waits 4 seconds
        // and prints the board.
        PlayerRun run = PlayerRun.Start(ToMissions + "click " + Row + "\nframes 31\nshow NGUIRootUI/CenterAnchor\n"
            + "click " + answer + "0/SelBtn\nframes 30\nclick NGUIRootUI/CenterAnchor/UIHud/MissionBtn\nframes 30\n"
            + "click " + Row + "\nframes 32\nshow NGUIRootUI/CenterAnchor/UIMissionSelect\nclick " + answer + "1/SelBtn\nwait 4\nshow NGUIRootUI/CenterAnchor/UIMission/MissionBoard\n",
            PlayerRun.Data("{\"CastleMissionMajorProgress\": 2, \"UserDataStar\": 5, \"UserDataStar_LocalChange\": 5}"));
        string quiz = run.ShownAfter("frames 31");
        Assert.Contains("Title [UILabel text=\"QA1-2-1Title\"]", quiz);
        Assert.Contains("QuestionImg [UISprite spriteName=\"QA1-2-1Image\"]", quiz);
        Assert.Contains("Content [UILabel text=\"QA1-2-1Answer3\"]", quiz);
        Assert.Contains("DialogTxt [UILabel text=\"QA1-2-1Dialog\"", quiz);
        Assert.Contains("NameL [UILabel text=\"Rita\"]", quiz);
        string again = run.ShownAfter("frames 32");
        // The exact indentation ties WrongBG to Child0's own content line, so this checks that the
        // greyed mark sits on the wrong answer and not elsewhere.
        Assert.Contains("Child0\n        Content [UILabel text=\"QA1-2-1Answer1\"]\n        WrongBG", again);
        Assert.Contains("GA: design Mission:Finish1-201", run.Output);
        Assert.Contains("DescTxt [UILabel text=\"MissionDesc1-3-1\"]", run.ShownAfter("wait 4"));
        // 5 seeded stars down to 3 after a wrong and a right answer: each attempt spent stars.
        Assert.Equal(3, (int)run.Prefs["UserDataStar"]);
        // The pref for the quiz is removed once the quiz is finished.
        Assert.False(run.Prefs.ContainsKey("SelectMission"));
    }

    // The album shows two collectibles a page; the collect popup records a new one and collects again the second time it opens.
    // The developer panel (the developer's name) stands for a level's collecting.
    [Fact]
    public void CollectionAlbumPagesAndCollectPopup()
    {
        // Collect snippet with the placeholders ID and WAIT. It opens the developer panel, types
        // the collectible id, asks for it, prints the popup, presses Get and waits.
        string collect = "click NGUIRootUI/CenterAnchor/UIHud/TestBtn\ntype NGUIRootUI/CenterAnchor/UITest/CollectionInput ID\n"
            + "click NGUIRootUI/CenterAnchor/UITest/GetCollectionBtn\nframes 5\nshow NGUIRootUI/CenterAnchor/UIGetCollection\n"
            + "click NGUIRootUI/CenterAnchor/UIGetCollection/GetBtn\nwait WAIT\n";
        // The seed holds collectibles 1, 2 and 3. Tab Child0/Child1 opens the album, which is then
        // paged right. The snippet runs with id 4, which is new, and then with id 2, which is
        // already held.
        PlayerRun run = PlayerRun.Start(ToMissions.Replace("Kitty", PlayerRun.Developer) + "click NGUIRootUI/CenterAnchor/UIMission/Tab/Child0/Child1\nshow NGUIRootUI/CenterAnchor/UIMission\n"
            + "click NGUIRootUI/CenterAnchor/UIMission/CollectionBoard/RightBtn\nshow NGUIRootUI/CenterAnchor/UIMission\n"
            + "click NGUIRootUI/CenterAnchor/UIMission/CloseBtn\nframes 30\n" + collect.Replace("ID", "4").Replace("WAIT", "4") + collect.Replace("ID", "2").Replace("WAIT", "5")
            + "show NGUIRootUI/CenterAnchor\n", PlayerRun.Data("{\"CollectionCollected\": \"1|2|3\"}"));
        // The first page holds the first two collectibles and has no left arrow.
        string page1 = run.ShownAfter("click NGUIRootUI/CenterAnchor/UIMission/Tab/Child0/Child1");
        Assert.Contains("Name [UILabel text=\"CollectionName1\"]", page1);
        Assert.Contains("CollectionImg [UISprite spriteName=\"Collection2\"]", page1);
        Assert.DoesNotContain("LeftBtn", page1);
        Assert.Contains("RightBtn", page1);
        // The second page holds the third collectible and, as the last page, has no right arrow.
        string page2 = run.ShownAfter("click NGUIRootUI/CenterAnchor/UIMission/CollectionBoard/RightBtn");
        Assert.Contains("Name [UILabel text=\"CollectionName3\"]", page2);
        Assert.DoesNotContain("Page2", page2);
        Assert.DoesNotContain("RightBtn", page2);
        Assert.Contains("LeftBtn", page2);
        // The popup's title names the typed id. Its print comes after the type line, so it is
        // found by that line.
        Assert.Contains("Title [UILabel text=\"CollectionName4\"]", run.ShownAfter("type NGUIRootUI/CenterAnchor/UITest/CollectionInput 4"));
        Assert.DoesNotContain("UIGetCollection", run.ShownAfter("wait 5"));
        // 4 is appended once; collecting 2 again adds no duplicate.
        Assert.Equal("1|2|3|4", (string)run.Prefs["CollectionCollected"]);
    }


    // A story as its prefab would hold it: one state a given action, each leading to the next when it finishes.
    private static void StoryForm(string name, params FsmStateAction[] actions)
    {
        // Registers a form for the story prefab at "Map/Story/" plus the name. Its states are
        // named S0, S1 and so on, one per action. Every state except the last gets a transition to
        // the next, so the FSM stops in the last state, which the callers fill with
        // FsmStoryFinish.
        Player.AddPrefabForm("Map/Story/" + name, story =>
        {
            Fsm fsm = story.GetComponent<PlayMakerFSM>().Fsm;
            for (int i = 0; i < actions.Length; i++)
            {
                FsmState state = fsm.AddState("S" + i, actions[i]);
                if (i + 1 < actions.Length)
                {
                    // FINISHED is the event PlayMaker sends when a state's actions have finished,
                    // so each action runs to its end before the next state starts.
                    state.AddTransition(Fsm.FinishedEvent, "S" + (i + 1));
                }
            }
        });
    }

    /// <summary>
    /// Printed tree under the centre anchor, the string the in-process checks search.
    /// </summary>
    private static string Center()
    {
        return Player.Show("NGUIRootUI/CenterAnchor");
    }

    // A wrong building on the memory page opens the style chooser; the right style finishes the memory, whose story ends with its reward.
    [Fact]
    public void MemoryPuzzleFinishesAfterRestylingAndGivesItsReward() => FreshGame.Run(typeof(MissionTests), nameof(MemoryPuzzle));

    /// <summary>
    /// Progress 3 puts a memory mission on the board, shown by its "recall" action.
    /// </summary>
    private static void MemoryPuzzle()
    {
        FreshGame.Start("{\"CastleMissionMajorProgress\": 3}");
        Player.Click("NGUIRootUI/CenterAnchor/UIHud/MissionBtn");
        Player.Frames(30);
        Assert.Contains("ActionTxt2 [UILabel text=\"recall\"]", Center());
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/Item/ActionBtn");
        string page = Center();
        Assert.Contains("Desc [UILabel text=\"MemoryMissionDesc1\"]", page);
        // The StreetLight item showing style 0 has a Wrong child on the next line, which marks it
        // as the building to change.
        Assert.Matches("Item \\[UIButton, UISprite spriteName=\"StreetLight_0\", UIEventListener\\][^\n]*\n          Wrong", page);
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/MemoryBoard/ItemList/Item#2");
        Player.Frames(30);
        string chooser = Center();
        // The style chooser replaces the mission window instead of opening over it.
        Assert.DoesNotContain("UIMission", chooser);
        Assert.Contains("Icon [UISprite spriteName=\"StreetLight_3\"]", chooser);
        Player.Click("NGUIRootUI/CenterAnchor/UIChangeBuilding/Item#2");
        Player.Click("NGUIRootUI/CenterAnchor/UIChangeBuilding/ConfirmBtn");
        Player.Frames(30);
        Assert.Contains("GA: design Mission:Finish1-301", FreshGame.Output);
        // The chosen style is recorded at index 1 of the street light group's selection.
        Assert.Equal(1, BuildingManager.Singleton.GroupSelect[(int)EBuildingGroup.StreetLight]);
        // The memory's story has ended with its reward.
        string reward = Center();
        Assert.Contains("Title [UISprite spriteName=\"MemoryPrise-English\"]", reward);
        Assert.Contains("Num [UILabel text=\"50\"]", reward);
        Assert.Contains("Icon [UISprite spriteName=\"ItemInGame_Hammer\"]", reward);
        // The memory's finished record is saved as a string.
        Assert.Equal("0", PlayerPrefs.GetString("MemoryMissionFinished"));
        Player.Click("NGUIRootUI/CenterAnchor/UIGetReward/CloseBtn");
        Player.Wait(20);
        string back = Center();
        Assert.DoesNotContain("UIGetReward", back);
        Assert.Contains("UIMission", back);
        Assert.DoesNotContain("ActionTxt2 [UILabel text=\"recall\"]", back);
        // Without a coin seed the game starts at 2000 coins, as UnlockBuilding checks; the memory
        // reward of 50 brings the total to 2050.
        Assert.Equal(2050, PlayerPrefs.GetInt("Coins"));
        // FreeItems is a '|'-separated list indexed by the PurchasedItem value; the hammer's slot
        // now holds 1.
        Assert.Equal("1", PlayerPrefs.GetString("FreeItems").Split('|')[(int)PurchasedItem.ItemInGame_Hammer]);
    }

    // A story unlocks a building group with several styles: the player previews them and the chosen one is built and saved.
    [Fact]
    public void StoryUnlocksABuildingInTheChosenStyle() => FreshGame.Run(typeof(MissionTests), nameof(UnlockBuilding));

    private static void UnlockBuilding()
    {
        FreshGame.Start("{}");
        // Keeps the stage component from before the unlock. The built stage is a different object,
        // and this one is checked to stay inactive.
        Building stage = BuildingManager.Singleton.BuildingGroups[(int)EBuildingGroup.Stage].buidingComponent;
        Assert.False(stage.gameObject.activeSelf);
        Player.Click("NGUIRootUI/CenterAnchor/UIHud/MissionBtn");
        Player.Frames(30);
        // Shapes story 1-1-1 after the window is open and before the click that plays it.
        // WellBarrier is built at once, while Stage opens the style chooser.
        StoryForm("1-1-1", new FsmUnlockBuilding { buildingGroup = EBuildingGroup.WellBarrier, delayUnlock = false },
            new FsmUnlockBuilding { buildingGroup = EBuildingGroup.Stage, delayUnlock = false }, new FsmStoryFinish());
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/Item/ActionBtn");
        Player.Frames(60);
        Assert.True(BuildingManager.Singleton.BuildingGroups[(int)EBuildingGroup.WellBarrier].buidingComponent.gameObject.activeSelf);
        string chooser = Center();
        // Searching only from the chooser's part of the tree shows that the chooser has no close
        // button, so the player has to pick a style.
        Assert.DoesNotContain("CloseBtn", chooser.Substring(chooser.IndexOf("UIChangeBuilding")));
        Assert.Contains("Icon [UISprite spriteName=\"Stage_3\"]", chooser);
        Player.Click("NGUIRootUI/CenterAnchor/UIChangeBuilding/Item#3");
        Player.Click("NGUIRootUI/CenterAnchor/UIChangeBuilding/ConfirmBtn");
        Player.Frames(30);
        Building built = BuildingManager.Singleton.BuildingGroups[(int)EBuildingGroup.Stage].buidingComponent;
        // Choosing Item#3 builds the object named Stage_2.
        Assert.Equal("Stage_2", built.name);
        Assert.True(built.gameObject.activeSelf);
        Assert.False(stage.gameObject.activeSelf);
        Assert.DoesNotContain("UIChangeBuilding", Center());
        Assert.StartsWith("2|0|-1|", PlayerPrefs.GetString("BuildingGroupSelect"));
        Assert.Equal("1|0", PlayerPrefs.GetString("BuildingGroupUnlock"));
        Assert.Equal("10|2", PlayerPrefs.GetString("BuildingUnlock"));
        // The style chosen during an unlock costs nothing; the 2000 coins are the unseeded start.
        Assert.Equal(2000, PlayerPrefs.GetInt("Coins"));
    }

    // Restyling a built group from the memory page charges the style's coins, or opens the store when they are short;
    // the paid style still stands at the next start.
    [Fact]
    public void RestylingChargesCoinsOrOpensTheStore()
    {
        // FreshGame.Run returns the data directory of its run, and the scripted start logs in
        // there and prints the map root. This is how a paid style is checked after a restart.
        PlayerRun again = PlayerRun.Start(PlayerRun.Login + "show MapRoot\n", FreshGame.Run(typeof(MissionTests), nameof(RestyleWithCoins)));
        Assert.Contains("Chair_2 [Building]", again.ShownAfter("frames 60"));
        // 500 coins minus the style's 200 leaves 300.
        Assert.Equal(300, (int)again.Prefs["Coins"]);
        // The second run is checked entirely inside RestyleWithoutCoins.
        FreshGame.Run(typeof(MissionTests), nameof(RestyleWithoutCoins));
    }

    // The memory page, opened from the window's memory tab: its wrong chair (a change that does not finish the memory) opens
    // the chooser, whose third style is priced at 200 coins.
    private static void ChooseThirdChair(int coins)
    {
        // Seed for the memory tab with the chair group already built in style 1. Both coin keys
        // get the passed amount.
        FreshGame.Start("{\"CastleMissionMajorProgress\": 3, \"FirstMemoryMission\": \"1|1|1\", \"BuildingGroupUnlock\": \"3|5\", \"BuildingUnlock\": \"30|51\", "
            + "\"BuildingGroupSelect\": \"-1|-1|-1|0|-1|1\", \"Coins\": " + coins + ", \"UserDataCoin_LocalChange\": " + coins + ", \"NewPlayerCoin\": 1}");
        Player.Click("NGUIRootUI/CenterAnchor/UIHud/MissionBtn");
        Player.Frames(30);
        // Tab Child0/Child2 opens the memory page directly instead of going through the board's
        // row.
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/Tab/Child0/Child2");
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/MemoryBoard/ItemList/Item#3");
        Player.Frames(30);
        // A style the player already owns is labelled Purchased in the chooser.
        Assert.Contains("Purchased [UILabel text=\"Purchased\"]", Center());
        Player.Click("NGUIRootUI/CenterAnchor/UIChangeBuilding/Item#3");
        string price = Center();
        Assert.Contains("Icon [UISprite spriteName=\"Coin\"]\n      PayNum [UILabel text=\"200\"]", price);
        Player.Click("NGUIRootUI/CenterAnchor/UIChangeBuilding/ConfirmBtn");
        Player.Frames(30);
    }

    private static void RestyleWithCoins()
    {
        ChooseThirdChair(500);
        // 500 coins minus the 200 price of the third style leaves 300.
        Assert.Equal(300, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(2, BuildingManager.Singleton.GroupSelect[(int)EBuildingGroup.Chair]);
        Assert.Equal("Chair_2", BuildingManager.Singleton.BuildingGroups[(int)EBuildingGroup.Chair].buidingComponent.name);
    }

    private static void RestyleWithoutCoins()
    {
        // 100 coins is below the 200 price, so confirming opens the store. Coins and the chair's
        // style stay as they were.
        ChooseThirdChair(100);
        string store = Center();
        Assert.Contains("UIStore", store);
        Assert.Equal(100, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(1, BuildingManager.Singleton.GroupSelect[(int)EBuildingGroup.Chair]);
    }

    // A story's delayed unlock leaves a construction site and shows the countdown; the speed-up pays the mission's coins and builds it,
    // which still stands at the next start.
    [Fact]
    public void TimedUnlockCountsDownAndSpeedUpBuildsIt()
    {
        // Same pattern as the restyle check: the in-process run's saved directory feeds a fresh
        // login, which prints the map root.
        PlayerRun again = PlayerRun.Start(PlayerRun.Login + "show MapRoot\n", FreshGame.Run(typeof(MissionTests), nameof(SpeedUpUnlock)));
        Assert.Contains("Light_0 [Building]", again.ShownAfter("frames 60"));
        // 500 coins minus the 100 speed-up price leaves 400.
        Assert.Equal(400, (int)again.Prefs["Coins"]);
    }

    private static void SpeedUpUnlock()
    {
        FreshGame.Start("{\"CastleMissionMajorProgress\": 4, \"UserDataStar\": 5, \"UserDataStar_LocalChange\": 5, \"Coins\": 500, \"UserDataCoin_LocalChange\": 500, \"NewPlayerCoin\": 1}");
        Player.Click("NGUIRootUI/CenterAnchor/UIHud/MissionBtn");
        Player.Frames(30);
        // Story 1-4-1 belongs to the Item#1 row. Its delayed unlock leaves the lights under
        // construction instead of built.
        StoryForm("1-4-1", new FsmUnlockBuilding { buildingGroup = EBuildingGroup.Light, delayUnlock = true }, new FsmStoryFinish());
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/Item#1/ActionBtn");
        Player.Wait(3);
        string countdown = Center();
        Assert.Matches("Time \\[UILabel text=\"00:0(0:59|1:00)\"\\]", countdown);
        // A priced unlock offers SpeedUpTxt and not FreeTxt; FreeUnlock checks the opposite case.
        Assert.Contains("PlusStepCoinTxt [UILabel text=\"100\"]", countdown);
        Assert.Contains("SpeedUpTxt", countdown);
        Assert.DoesNotContain("FreeTxt", countdown);
        Building light = BuildingManager.Singleton.BuildingGroups[(int)EBuildingGroup.Light].buidingComponent;
        Assert.False(light.gameObject.activeSelf);
        // While unlocking, the group stays inactive and holds a build animation for the
        // construction site.
        Assert.NotNull(light.buildAnim);
        // The pending unlock is saved as a comma-separated record under this key.
        Assert.StartsWith("18,1,401,", PlayerPrefs.GetString("BuildingUnlockingBuildingGroup"));

        // Speeding up charges the price, activates the building, drops the build animation and
        // clears both the unlocking state and its saved record.
        Player.Click("NGUIRootUI/CenterAnchor/UIBuildingUncount/SpeedUpBtn");
        Player.Frames(30);
        Assert.DoesNotContain("UIBuildingUncount", Center());
        Assert.Equal(400, PlayerPrefs.GetInt("Coins"));
        Assert.True(light.gameObject.activeSelf);
        Assert.Null(light.buildAnim);
        Assert.False(BuildingManager.Singleton.IsUnlocking(EBuildingGroup.Light));
        Assert.True(BuildingManager.Singleton.IsBuildingGroupUnlock(EBuildingGroup.Light));
        Assert.False(PlayerPrefs.HasKey("BuildingUnlockingBuildingGroup"));
    }

    // The statue's timed unlock shows its tutorial over the countdown; the speed-up closes both.
    [Fact]
    public void StatueSpeedUpClosesItsTutorial() => FreshGame.Run(typeof(MissionTests), nameof(StatueSpeedUp));

    /// <summary>
    /// Same delayed unlock as SpeedUpUnlock, but for the statue group.
    /// </summary>
    private static void StatueSpeedUp()
    {
        FreshGame.Start("{\"CastleMissionMajorProgress\": 4, \"UserDataStar\": 5, \"UserDataStar_LocalChange\": 5, \"Coins\": 500, \"UserDataCoin_LocalChange\": 500, \"NewPlayerCoin\": 1}");
        Player.Click("NGUIRootUI/CenterAnchor/UIHud/MissionBtn");
        Player.Frames(30);
        StoryForm("1-4-1", new FsmUnlockBuilding { buildingGroup = EBuildingGroup.Statue, delayUnlock = true }, new FsmStoryFinish());
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/Item#1/ActionBtn");
        Player.Wait(3);
        // Player.Show with no path prints the whole scene, since the tutorial is checked outside
        // the centre anchor.
        Assert.Contains("UIFTUENew", Player.Show());
        Player.Click("NGUIRootUI/CenterAnchor/UIBuildingUncount/SpeedUpBtn");
        Player.Frames(30);
        string shown = Player.Show();
        Assert.DoesNotContain("UIBuildingUncount", shown);
        Assert.DoesNotContain("UIFTUENew", shown);
    }

    // A timed unlock saved where one date format is used still counts down where another is.
    [Fact]
    public void TimedUnlockCountsDownUnderAnotherDateFormat()
    {
        // First run under en-US with no prefs, so UnlockInCulture plays the delayed unlock. Its
        // saved PlayerPrefs.json is read from the returned directory.
        JObject saved = JObject.Parse(File.ReadAllText(Path.Combine(FreshGame.Run(typeof(MissionTests), nameof(UnlockInCulture), "en-US", ""), "PlayerPrefs.json")));
        JObject prefs = JObject.Parse("{\"CastleMissionMajorProgress\": 4, \"UserDataStar\": 4, \"UserDataStar_LocalChange\": 4}");
        // Only the two unlocking records are carried over, so the second run resumes the countdown
        // written under the first run's format.
        prefs["BuildingUnlockingBuildingGroup"] = saved["BuildingUnlockingBuildingGroup"];
        prefs["CastleMissionUnlockingData"] = saved["CastleMissionUnlockingData"];
        // The second run under de-DE gets the carried prefs, which makes UnlockInCulture take its
        // checking branch.
        FreshGame.Run(typeof(MissionTests), nameof(UnlockInCulture), "de-DE", prefs.ToString());
    }

    // Without saved prefs: a story's timed unlock of the lights; with them: the countdown they hold.
    private static void UnlockInCulture(string name, string prefs)
    {
        // The current culture is saved and restored in finally, so later code on this thread does
        // not keep the culture set for this run.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        try
        {
            // An empty prefs string selects the default seed for the first run.
            FreshGame.Start(prefs != "" ? prefs : "{\"CastleMissionMajorProgress\": 4, \"UserDataStar\": 5, \"UserDataStar_LocalChange\": 5}");
            Player.Click("NGUIRootUI/CenterAnchor/UIHud/MissionBtn");
            Player.Frames(30);
            if (prefs == "")
            {
                StoryForm("1-4-1", new FsmUnlockBuilding { buildingGroup = EBuildingGroup.Light, delayUnlock = true }, new FsmStoryFinish());
                Player.Click("NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/Item#1/ActionBtn");
                Player.Wait(3);
            }
            else
            {
                // About the minute of the unlock (the game clock of the first run ran ahead of the wall clock).
                Assert.Matches("Time \\[UILabel text=\"00:0(0:[3-5][0-9]|1:[0-1][0-9])\"\\]", Center());
                // The remaining time, in the same unit as the label, must still be within 30 to
                // 80.
                Assert.InRange(BuildingManager.Singleton.GetUnlokingRestTime(EBuildingGroup.Light), 30, 80);
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    // A timed unlock without a price offers a free speed-up, and the countdown closes itself when the time is up.
    [Fact]
    public void FreeTimedUnlockClosesWhenTheTimeIsUp() => FreshGame.Run(typeof(MissionTests), nameof(FreeUnlock));

    /// <summary>
    /// Story 1-4-2 belongs to the Item#2 row, and no stars or coins are seeded.
    /// </summary>
    private static void FreeUnlock()
    {
        FreshGame.Start("{\"CastleMissionMajorProgress\": 4}");
        Player.Click("NGUIRootUI/CenterAnchor/UIHud/MissionBtn");
        Player.Frames(30);
        StoryForm("1-4-2", new FsmUnlockBuilding { buildingGroup = EBuildingGroup.Light, delayUnlock = true }, new FsmStoryFinish());
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/Item#2/ActionBtn");
        string countdown = Center();
        Assert.Contains("FreeTxt", countdown);
        Assert.DoesNotContain("SpeedUpTxt", countdown);
        // Thread.Sleep lets wall-clock time pass, which Player.Frames alone does not. The two
        // frames after it let the countdown notice that its time is over and close.
        Thread.Sleep(2100);
        Player.Frames(2);
        Assert.DoesNotContain("UIBuildingUncount", Center());

        Player.Click("NGUIRootUI/CenterAnchor/UIHud/MissionBtn");
        Player.Frames(30);
        // With the time up, the row offers Finish, and clicking it builds the lights and clears
        // the saved unlocking record.
        Assert.Contains("ActionTxt2 [UILabel text=\"Finish\"]", Center());
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/Item#2/ActionBtn");
        Assert.True(BuildingManager.Singleton.BuildingGroups[(int)EBuildingGroup.Light].buidingComponent.gameObject.activeSelf);
        Assert.False(PlayerPrefs.HasKey("BuildingUnlockingBuildingGroup"));
    }

    // The chapter's last story ends with the chapter reward; its close flies the coins to the HUD and reopens the finished chapter.
    [Fact]
    public void LastMissionOfTheChapterGivesTheChapterReward() => FreshGame.Run(typeof(MissionTests), nameof(ChapterReward));

    /// <summary>
    /// Progress 5 is the chapter's last mission, shown as 85%.
    /// </summary>
    private static void ChapterReward()
    {
        FreshGame.Start("{\"CastleMissionMajorProgress\": 5, \"UserDataStar\": 5, \"UserDataStar_LocalChange\": 5}");
        Player.Click("NGUIRootUI/CenterAnchor/UIHud/MissionBtn");
        Player.Frames(30);
        Assert.Contains("ProgressTxt [UILabel text=\"85%\"]", Center());
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/Item/ActionBtn");
        Player.Wait(3);
        string reward = Center();
        Assert.Contains("Title [UISprite spriteName=\"TheEndOfToday-English\"]", reward);
        Assert.Contains("Icon [UISprite spriteName=\"ItemCoin\"]\n          Num [UILabel text=\"100\"]", reward);
        // The chapter's completion is saved as server progress 2001, the same value
        // ServerAheadOfATimedMission sets as a chapter ahead.
        Assert.Equal(2001, PlayerPrefs.GetInt("ServerMissionProgress"));
        // 5 seeded stars minus the mission's cost leaves 3.
        Assert.Equal(3, PlayerPrefs.GetInt("UserDataStar"));
        Player.Click("NGUIRootUI/CenterAnchor/UIGetReward/CloseBtn");
        Player.Wait(5);
        string chapter = Center();
        Assert.DoesNotContain("UIGetReward", chapter);
        // 2000 start coins plus the 100-coin chapter reward is 2100, both on the HUD and in the
        // prefs.
        Assert.Contains("CoinNum [UILabel text=\"2100\"]", chapter);
        Assert.Contains("ProgressTxt [UILabel text=\"100%\"]", chapter);
        Assert.Contains("Continue", chapter);
        Assert.Contains("Photo [UISprite spriteName=\"MissionChapter1\"]", chapter);
        Assert.Equal(2100, PlayerPrefs.GetInt("Coins"));
    }

    // The chapter's last mission as a timed one: its finish, once the time is up, moves on to the next chapter.
    [Fact]
    public void TimedLastMissionOfTheChapterFinishes() => FreshGame.Run(typeof(MissionTests), nameof(TimedChapterEnd));

    private static void TimedChapterEnd()
    {
        FreshGame.Start("{\"CastleMissionMajorProgress\": 5, \"UserDataStar\": 5, \"UserDataStar_LocalChange\": 5}");
        // Gives mission 501 a cd of 2 before the window opens, so the chapter's last mission
        // becomes timed. The 2100 ms sleep further down is paired with this value.
        CastleMissionManager.Singleton.GetMission(1, 501).cd = 2;
        Player.Click("NGUIRootUI/CenterAnchor/UIHud/MissionBtn");
        Player.Frames(30);
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/Item/ActionBtn");
        Player.Wait(3);
        Player.Click("NGUIRootUI/CenterAnchor/UIGetReward/CloseBtn");
        Player.Wait(5);
        Thread.Sleep(2100);
        Player.Frames(2);
        Assert.Contains("ActionTxt2 [UILabel text=\"Finish\"]", Center());
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/Item/ActionBtn");
        Player.Wait(3);
        // Finishing the timed last mission moves the manager to chapter 2 and saves server
        // progress 2001.
        Assert.Equal(2, CastleMissionManager.Singleton.CurrentChapter);
        Assert.Equal(2001, PlayerPrefs.GetInt("ServerMissionProgress"));
    }

    // Cloud sync: a server a chapter ahead takes over while a timed mission of the old chapter counts down.
    [Fact]
    public void ServerChapterAheadDropsTheOldTimedMission() => FreshGame.Run(typeof(MissionTests), nameof(ServerAheadOfATimedMission));

    private static void ServerAheadOfATimedMission()
    {
        FreshGame.Start("{\"CastleMissionMajorProgress\": 4, \"UserDataStar\": 5, \"UserDataStar_LocalChange\": 5}");
        Player.Click("NGUIRootUI/CenterAnchor/UIHud/MissionBtn");
        Player.Frames(30);
        Player.Click("NGUIRootUI/CenterAnchor/UIMission/MissionBoard/List/Item#1/ActionBtn");
        Player.Wait(3);
        // Spending the stars on mission 401 starts its countdown before the sync.
        Assert.True(CastleMissionManager.Singleton.IsMissionUnlocking(401));
        // The signed-in user's server progress is set to 2001, ahead of the local chapter, and the
        // sync then reports a change through its ref flag.
        LocalUser.Current.CastleMissionProgress = 2001;
        bool changed = false;
        CastleMissionManager.Singleton.SyncDataFromServer(ref changed);
        Player.Frames(5);
        Assert.True(changed);
        Assert.Equal(2, CastleMissionManager.Singleton.CurrentChapter);
        // After the sync the old chapter's countdown is gone.
        Assert.False(CastleMissionManager.Singleton.IsMissionUnlocking(401));
    }

    // Cloud sync after a sign-out: a server with no mission progress yet starts the player at chapter 1's first mission.
    [Fact]
    public void SyncAfterClearingWithNoServerProgressStartsAtTheFirstMission() => FreshGame.Run(typeof(MissionTests), nameof(ClearThenSyncNothing));

    private static void ClearThenSyncNothing()
    {
        FreshGame.Start("{\"CastleMissionMajorProgress\": 3}");
        // ClearData followed by a server progress of 0 stands for a sign-out and a server that has
        // no progress yet.
        CastleMissionManager.Singleton.ClearData();
        LocalUser.Current.CastleMissionProgress = 0;
        bool changed = false;
        CastleMissionManager.Singleton.SyncDataFromServer(ref changed);
        Assert.Equal(1, CastleMissionManager.Singleton.CurrentChapter);
        Assert.Equal(1, CastleMissionManager.Singleton.MajorProgress);
        // The first current mission is 101, chapter 1's first mission.
        Assert.Equal(101, CastleMissionManager.Singleton.CurrentMissions[0].id);
    }

    // An answer file with a blank line loads its question.
    [Fact]
    public void AnswerFileWithABlankLineLoads() => FreshGame.Run(typeof(MissionTests), nameof(BlankLineInAnswers));

    private static void BlankLineInAnswers()
    {
        FreshGame.Start("{}");
        // Writes a throwaway answer file into Resources under the base directory. It is deleted in
        // finally, so no later run finds it.
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "QA1-9-1.txt");
        File.WriteAllText(file, "correctId=2\ntitle=QA1-9-1Title\n\nanswer1=QA1-9-1Answer1\nanswer2=QA1-9-1Answer2\n");
        try
        {
            SelectMission.Data data = SelectMission.Singleton.Get(901);
            // The file says correctId=2 but the loaded value is 1, so ids are stored from zero.
            // The same holds for answers, where answer2 is at index 1.
            Assert.Equal(1, data.correctId);
            Assert.Equal("QA1-9-1Title", data.title);
            Assert.Equal("QA1-9-1Answer2", data.answers[1]);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
