using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The castle map, its characters, story scenes, renaming and map visuals.
public class MapTests
{
    // States of an FSM as the map's prefabs hold them, each leading to the next when its actions are done.
    private static void AddStates(PlayMakerFSM fsm, params (string, FsmStateAction[])[] states)
    {
        for (int i = 0; i < states.Length; i++)
        {
            FsmState state = fsm.Fsm.AddState(states[i].Item1, states[i].Item2);
            if (i + 1 < states.Length)
            {
                state.AddTransition(Fsm.FinishedEvent, states[i + 1].Item1);
            }
        }
    }

    private static RoleMove Walk(GameObject role, Vector2 target)
    {
        return new RoleMove
        {
            target = target,
            speed = 4,
            roleObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.UseGameObject, GameObject = role },
            isRouting = true,
        };
    }

    private const string SavedPlayer = "{\"StageAvailableCount\": 1, \"DisplayName\": \"Alice\"}";

    // A swipe pans the map and it glides on, clamped to the map image; a pinch zooms within 0.55-1.0.
    [Fact]
    public void SwipePansAndPinchZoomsTheMap() => FreshGame.Run(typeof(MapTests), nameof(PanAndZoom));

    private static void PanAndZoom()
    {
        FreshGame.Start(SavedPlayer);
        Transform terrain = GameObject.Find("MapRoot/MapTerrain").transform;
        MapDrag drag = terrain.GetComponent<MapDrag>();
        Vector3 start = terrain.localPosition;

        Player.Drag(600, 300, 450, 300);
        float afterDrag = terrain.localPosition.x;
        // The drag itself moves it 150 units (640 UI units on a 640-pixel screen); the glide has begun.
        Assert.InRange(afterDrag, start.x - 190, start.x - 150);
        Player.Frames(30);
        Assert.InRange(terrain.localPosition.x, afterDrag - 100, afterDrag - 30);
        Assert.Equal(start.y, terrain.localPosition.y, 1);

        // Far past the left edge: held where the image's left border meets the screen's.
        Player.Drag(100, 300, 1100, 300);
        Player.Frames(30);
        Assert.Equal(1500 * drag.zoom - 568, terrain.localPosition.x, 1);
        Assert.Contains("MapTerrain [MapDrag] pos=(482, ", Player.Show("MapRoot/MapTerrain"));

        Player.Pinch(-10000);
        Assert.Equal(0.55f, drag.zoom);
        Assert.Equal(0.55f, terrain.localScale.x);
        // Depth keeps its scale, so the map's transform stays invertible.
        Assert.Equal(1f, terrain.localScale.z);
        Assert.Equal(1500 * 0.55f - 568, terrain.localPosition.x, 1);
        Player.Pinch(10000);
        Assert.Equal(1f, drag.zoom);

        // While the map is disabled (a pop-up or a story) it neither pans nor zooms.
        MapGlobal.MapEnable = false;
        Vector3 held = terrain.localPosition;
        Player.Drag(600, 300, 500, 300);
        Player.Pinch(-10000);
        Assert.Equal(held, terrain.localPosition);
        Assert.Equal(1f, drag.zoom);
    }

    private const string CatChapterPlayer = "{\"StageAvailableCount\": 1, \"DisplayName\": \"Alice\", \"CastleMissionChapter\": 2, \"CastleMissionMajorProgress\": 4}";

    // The main role walks on walkable cells around the resting cat, then plays its animation; an unreachable spot ends the walk at once.
    [Fact]
    public void MainRoleWalksAroundTheCatAndWalls() => FreshGame.Run(typeof(MapTests), nameof(WalkAroundTheCat));

    private static void WalkAroundTheCat()
    {
        FreshGame.Start(CatChapterPlayer);
        MainRoleController role = MapGlobal.MainRole;
        RoleMover mover = role.GetComponent<RoleMover>();
        role.pos = new Vector2(0, 0);
        MapGlobal.Cat.pos = new Vector2(3, 0);
        // A scene's walls beside the cat.
        RoutingChange walls = new GameObject("Walls").AddComponent<RoutingChange>();
        walls.disableRouting = new[] { new Vector2(3, 1), new Vector2(3, -1),
            // and a walled-in yard around (10, 10)
            new Vector2(9, 9), new Vector2(9, 10), new Vector2(9, 11), new Vector2(10, 9),
            new Vector2(10, 11), new Vector2(11, 9), new Vector2(11, 10), new Vector2(11, 11) };
        PlayMakerFSM fsm = new GameObject("FSMMainRoleIdle").AddComponent<PlayMakerFSM>();
        AddStates(fsm,
            // A walk to where the role stands ends at once and keeps the mover's speed.
            ("Stay", new FsmStateAction[] { Walk(role.gameObject, new Vector2(0, 0)) }),
            // No way in: the walk ends where it starts.
            ("Yard", new FsmStateAction[] { Walk(role.gameObject, new Vector2(10, 10)) }),
            ("Walk", new FsmStateAction[] { Walk(role.gameObject, new Vector2(6, 0)) }),
            ("Sit", new FsmStateAction[] { new RoleAnimation { roleObject = role.gameObject, anim = EMainRoleAnimation.sit, waitTime = 3f } }),
            ("Rest", new FsmStateAction[0]));
        Player.Frames(5);

        Assert.Equal((int)EMainRoleAnimation.walk, role.CurrentAnimation);
        Assert.Equal(4f, mover.SPEED);
        foreach (Position cell in mover.routing)
        {
            Assert.False(cell.x == 3 && cell.y >= -1 && cell.y <= 1, "route through " + cell.x + "," + cell.y);
        }
        Player.Wait(4);
        Assert.Equal(new Vector2(6, 0), role.pos);
        Assert.Equal(1f, mover.SPEED);
        Assert.Equal("Sit", fsm.Fsm.ActiveState.Name);
        Assert.Equal((int)EMainRoleAnimation.sit, role.CurrentAnimation);
        Player.Wait(2);
        Assert.Equal("Rest", fsm.Fsm.ActiveState.Name);
    }

    // The cat keeps off the cells the walking main role is about to cross.
    [Fact]
    public void CatRoutesAroundTheWalkingRole() => FreshGame.Run(typeof(MapTests), nameof(CatAvoidsTheRole));

    private static void CatAvoidsTheRole()
    {
        FreshGame.Start(CatChapterPlayer);
        MapGlobal.MainRole.pos = new Vector2(0, 0);
        MapGlobal.Cat.pos = new Vector2(3, 3);
        AddStates(new GameObject("FSMMainRoleIdle").AddComponent<PlayMakerFSM>(),
            ("Walk", new FsmStateAction[] { Walk(MapGlobal.MainRole.gameObject, new Vector2(6, 0)) }));
        Player.Frames(3);
        AddStates(new GameObject("FSMCatIdle").AddComponent<PlayMakerFSM>(),
            ("Walk", new FsmStateAction[] { Walk(MapGlobal.Cat.gameObject, new Vector2(3, -3)) }));
        Player.Frames(3);

        RoleMover role = MapGlobal.MainRole.GetComponent<RoleMover>();
        RoleMover cat = MapGlobal.Cat.GetComponent<RoleMover>();
        Assert.NotEmpty(cat.routing);
        foreach (Position cell in cat.routing)
        {
            Assert.DoesNotContain(cell, role.routing.GetRange(role.routingIndex, role.routing.Count - role.routingIndex));
        }
        Player.Wait(6);
        Assert.Equal(new Vector2(3, -3), MapGlobal.Cat.pos);
    }

    // A direct move given while the role walks a route takes it to the direct target, where it stays.
    [Fact]
    public void DirectMoveDuringARouteEndsAtItsTarget() => FreshGame.Run(typeof(MapTests), nameof(DirectMoveDuringARoute));

    private static void DirectMoveDuringARoute()
    {
        FreshGame.Start(SavedPlayer);
        GameObject role = MapGlobal.MainRole.gameObject;
        MapGlobal.MainRole.pos = new Vector2(0, 0);
        AddStates(new GameObject("FSMMainRoleIdle").AddComponent<PlayMakerFSM>(), ("Walk", new FsmStateAction[] { Walk(role, new Vector2(6, 0)) }));
        Player.Frames(10);
        RoleMove direct = Walk(role, new Vector2(0, 3));
        direct.isRouting = false;
        AddStates(new GameObject("Direct").AddComponent<PlayMakerFSM>(), ("Go", new FsmStateAction[] { direct }));
        Player.Wait(4);
        Assert.Equal(new Vector2(0, 3), MapGlobal.MainRole.pos);
    }

    // When the main role stands in the one gap of a wall, the cat's reroute finds no way and retries every
    // two seconds; once the role walks on the cat arrives and its walk ends, so its idle behaviour goes on.
    [Fact]
    public void CatWaitingForAWayStillEndsItsWalk() => FreshGame.Run(typeof(MapTests), nameof(CatWaitsForTheGap));

    private static void CatWaitsForTheGap()
    {
        FreshGame.Start(CatChapterPlayer);
        RoutingChange wall = new GameObject("Wall").AddComponent<RoutingChange>();
        wall.disableRouting = new Vector2[79];
        for (int x = -40, i = 0; x < 40; x++)
        {
            if (x != 0)
            {
                wall.disableRouting[i++] = new Vector2(x, 0);
            }
        }
        GameObject role = MapGlobal.MainRole.gameObject;
        MapGlobal.MainRole.pos = new Vector2(0, -4);
        MapGlobal.Cat.pos = new Vector2(0, 6);
        Player.Frames(1);
        PlayMakerFSM cat = new GameObject("FSMCatIdle").AddComponent<PlayMakerFSM>();
        AddStates(cat, ("Walk", new FsmStateAction[] { Walk(MapGlobal.Cat.gameObject, new Vector2(0, -6)) }), ("Rest", new FsmStateAction[0]));
        Player.Frames(3);
        AddStates(new GameObject("FSMMainRoleIdle").AddComponent<PlayMakerFSM>(),
            ("Walk", new FsmStateAction[] { Walk(role, new Vector2(0, 0)) }),
            ("Wait", new FsmStateAction[] { new RoleAnimation { roleObject = role, anim = EMainRoleAnimation.greeting, waitTime = 3f } }),
            ("Away", new FsmStateAction[] { Walk(role, new Vector2(5, -5)) }));
        Player.Wait(12);
        Assert.Equal(new Vector2(0, -6), MapGlobal.Cat.pos);
        Assert.Equal("Rest", cat.Fsm.ActiveState.Name);
    }

    // From chapter 2's fourth mission the cat lives on the map beside the main role, each with its idle behaviour; the map greets the player once.
    [Fact]
    public void MapShowsTheRoleAndTheCatWithTheirIdleBehaviour()
    {
        PlayerRun run = PlayerRun.Start(PlayerRun.Login + @"show MapRoot/MapTerrain
show Login(Clone)
", PlayerRun.Data(CatChapterPlayer));
        string map = run.ShownAfter("frames 60");
        Assert.Contains("FSMMainRoleIdle(Clone) [PlayMakerFSM]", map);
        Assert.Contains("Cat(Clone) [CatController, CatMover, Animator]", map);
        Assert.Contains("FSMCatIdle(Clone) [PlayMakerFSM]", map);
        // A device with shader level 50 draws the roles' high-quality shadows.
        Assert.Contains("highPerformanceShadow", map);
        Assert.DoesNotContain("lowPerformanceShadow", map);
        Assert.Contains("Login(Clone) [PlayMakerFSM]", run.Output);
    }

    // A new player's "NewPlayer" story plays (HUD away, camera zoomed, the role walks, talks and acts),
    // then the HUD and the role's idle behaviour return and the mission window pops.
    [Fact]
    public void NewPlayerStoryPlaysAndGivesTheMapBack() => FreshGame.Run(typeof(MapTests), nameof(PlayNewPlayerStory));

    private static void PlayNewPlayerStory()
    {
        FreshGame.Start("{}", frames: 0);
        // The story prefab's FSM.
        Player.AddPrefabForm("Map/Story/NewPlayer", story => AddStates(story.GetComponent<PlayMakerFSM>(),
            ("Start", new FsmStateAction[] { new FsmStoryStart { cameraZoom = 0.8f } }),
            ("Walk", new FsmStateAction[] { Walk(MapGlobal.MainRole.gameObject, new Vector2(2, 30)) }),
            ("Talk", new FsmStateAction[] { new RoleDialog { roleObject = MapGlobal.MainRole.gameObject, dialog = "Welcome to the castle!" } }),
            ("Greet", new FsmStateAction[] { new RoleAnimation { roleObject = MapGlobal.MainRole.gameObject, anim = EMainRoleAnimation.greeting, waitTime = 1f } }),
            ("Finish", new FsmStateAction[] { new FsmStoryFinish() })));
        while (SingletonClass<StoryManager>.Singleton.CurrentStory != "NewPlayer")
        {
            Player.Frames(1);
        }
        GameObject role = MapGlobal.MainRole.gameObject;
        // The role's speech bubble as its prefab holds it: short, middle and long text boxes.
        GameObject bubble = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Map/UI/RoleDialog"));
        MainRoleDialog dialog = bubble.GetComponent<MainRoleDialog>();
        dialog.roleTransform = role.transform;
        dialog.labelTypes = new UnityEngine.UI.Text[3];
        for (int i = 0; i < 3; i++)
        {
            dialog.labelTypes[i] = bubble.transform.FindChild("Box" + i + "/Text").GetComponent<UnityEngine.UI.Text>();
        }
        MapGlobal.MainRole.dialogTrans = bubble.transform;
        Player.Frames(5);

        Assert.False(MapGlobal.MapEnable);
        Assert.Equal(0.8f, MapGlobal.MapTerrain.localScale.x);
        Assert.Equal(AnimationOrTween.Direction.Reverse, GameObject.Find("NGUIRootUI/CenterAnchor/UIHud/TopLeft").GetComponent<TweenPosition>().direction);
        Assert.Null(MapGlobal.MainRole.idleFsm);
        Player.Wait(3);
        Assert.Equal(new Vector2(2, 30), MapGlobal.MainRole.pos);
        Assert.Equal((int)EMainRoleAnimation.greeting, MapGlobal.MainRole.CurrentAnimation);
        string said = Player.Show(bubble.name);
        Assert.Contains("Box2\n    Text [Text text=\"Welcome to the castle!\"]", said);
        Assert.DoesNotContain("Box0", said);
        Player.Wait(2);

        string shown = Player.Show();
        Assert.DoesNotContain("NewPlayer(Clone)", shown);
        Assert.Equal(AnimationOrTween.Direction.Forward, GameObject.Find("NGUIRootUI/CenterAnchor/UIHud/TopLeft").GetComponent<TweenPosition>().direction);
        Assert.NotNull(MapGlobal.MainRole.idleFsm);
        Assert.Equal("", SingletonClass<StoryManager>.Singleton.CurrentStory);
        Assert.Contains("\n    UIMission", shown);
    }

    // In fast story mode (the developer panel's switch) role actions end at once instead of waiting for the walk or the animation.
    [Fact]
    public void FastStoryDoesNotWaitForRoleActions() => FreshGame.Run(typeof(MapTests), nameof(PlayFastStory));

    private static void PlayFastStory()
    {
        FreshGame.Start(SavedPlayer);
        SingletonClass<StoryManager>.Singleton.FastStory = true;
        int called = 0;
        GameObject role = MapGlobal.MainRole.gameObject;
        Player.AddPrefabForm("Map/Story/1-1-1", story => AddStates(story.GetComponent<PlayMakerFSM>(),
            ("Walk", new FsmStateAction[] { Walk(role, new Vector2(20, 20)) }),
            ("Wave", new FsmStateAction[] { new RoleAnimation { roleObject = role, anim = EMainRoleAnimation.greeting, waitTime = 10f } }),
            ("Finish", new FsmStateAction[] { new FsmStoryFinish() })));
        SingletonClass<StoryManager>.Singleton.StartStory(1, 101, () => called++);
        Player.Frames(3);

        Assert.Equal(1, called);
        Assert.NotEqual(new Vector2(20, 20), MapGlobal.MainRole.pos);
    }

    // A story's finish callback may start the next story, which then plays as its own: its finish is reported too.
    [Fact]
    public void StoryStartedFromAFinishReportsItsOwnFinish() => FreshGame.Run(typeof(MapTests), nameof(StoryFromAFinish));

    private static void StoryFromAFinish()
    {
        FreshGame.Start(SavedPlayer);
        StoryManager stories = SingletonClass<StoryManager>.Singleton;
        string second = null;
        int called = 0;
        stories.StartStory(1, 101, () =>
        {
            stories.StartStory(1, 102, () => called++);
            second = stories.CurrentStory;
        });
        Player.Frames(6);
        Assert.Equal("1-1-2", second);
        Assert.Equal(1, called);
        Assert.Equal("", stories.CurrentStory);
    }

    // The new player's story asks for a name and can't be left without one; the name tops the coins up
    // to 2000, once: the next start asks for none and adds none.
    [Fact]
    public void NewPlayerStoryAsksForANameAndGivesStartingCoinsOnce()
    {
        const string name = "NGUIRootUI/CenterAnchor/UIChangeName";
        PlayerRun run = PlayerRun.Start(PlayerRun.Login + "click " + name + "/CloseBtn\nback\nframes 5\n"
            + "type " + name + "/NameTxt Ki\nclick " + name + "/OKBtn\nshow " + name + "\n" + PlayerRun.Named + "frames 30\nshow NGUIRootUI/CenterAnchor\n");
        string asked = run.ShownAfter("type " + name + "/NameTxt Ki");
        Assert.Contains("MessageLabel [UILabel text=\"ChangeNameCount\"]", asked);
        string named = run.ShownAfter("frames 30");
        Assert.DoesNotContain("UIChangeName", named);
        Assert.Contains("UIMission", named);
        Assert.Contains("CoinNum [UILabel text=\"2000\"]", named);
        Assert.Equal("Kitty", (string)run.Prefs["DisplayName"]);
        Assert.Equal(1, (int)run.Prefs["NewPlayerCoin"]);
        PlayerRun again = PlayerRun.Start(PlayerRun.Login + "show NGUIRootUI/CenterAnchor\n", run.DataDir);
        Assert.DoesNotContain("UIChangeName", again.ShownAfter("frames 60"));
        Assert.Equal(2000, (int)again.Prefs["Coins"]);
    }

    private const string OpenRename = PlayerRun.Login + @"click NGUIRootUI/CenterAnchor/UIHud/SettingBtn
frames 30
click NGUIRootUI/CenterAnchor/UISetting/ChangeNameBtn
frames 30
";

    // Names of 3-16 characters without forbidden words or "user" are taken; outside the first story no coins are added.
    [Fact]
    public void RenameRefusesBadNamesAndGivesNoCoinsLater()
    {
        PlayerRun run = PlayerRun.Start(OpenRename + @"type NGUIRootUI/CenterAnchor/UIChangeName/NameTxt Al
click NGUIRootUI/CenterAnchor/UIChangeName/OKBtn
show NGUIRootUI/CenterAnchor/UIChangeName/MessageLabel
type NGUIRootUI/CenterAnchor/UIChangeName/NameTxt BigAdmin
click NGUIRootUI/CenterAnchor/UIChangeName/OKBtn
show NGUIRootUI/CenterAnchor/UIChangeName/MessageLabel
type NGUIRootUI/CenterAnchor/UIChangeName/NameTxt user77
click NGUIRootUI/CenterAnchor/UIChangeName/OKBtn
show NGUIRootUI/CenterAnchor/UIChangeName/MessageLabel
type NGUIRootUI/CenterAnchor/UIChangeName/NameTxt Bobby
click NGUIRootUI/CenterAnchor/UIChangeName/OKBtn
frames 90
show NGUIRootUI/CenterAnchor
", PlayerRun.Data("{\"StageAvailableCount\": 1, \"DisplayName\": \"Alice\", \"Coins\": 500}"));
        Assert.Contains("\"ChangeNameCount\"", run.ShownAfter("type NGUIRootUI/CenterAnchor/UIChangeName/NameTxt Al"));
        Assert.Contains("\"ChangeNameForbid\"", run.ShownAfter("type NGUIRootUI/CenterAnchor/UIChangeName/NameTxt BigAdmin"));
        Assert.Contains("\"ChangeNameNoDefault\"", run.ShownAfter("type NGUIRootUI/CenterAnchor/UIChangeName/NameTxt user77"));
        Assert.DoesNotContain("UIChangeName", run.ShownAfter("frames 90"));
        Assert.Equal("Bobby", (string)run.Prefs["DisplayName"]);
        Assert.Equal(500, (int)run.Prefs["Coins"]);
    }
}
