using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The fly effects of the board (energy, belts, fish), of the mission stars and of the HUD
// rewards, each driven in-process.
public class EffectTests
{
    private const string SavedPlayer = "{\"StageAvailableCount\": 1, \"DisplayName\": \"Alice\"}";

    // An energy particle straight below its target (as the energy ring over a block) lands and calls back.
    [Fact]
    public void StraightUpCastleFlightLands() => FreshGame.Run(typeof(EffectTests), nameof(FlyStraightUp));

    private static void FlyStraightUp()
    {
        FreshGame.Start(SavedPlayer);
        CastleFlyEffectManager.CastleFlyAttractor attractor = CastleFlyEffectManager.Singleton.GetEnergyGetAttractor();
        attractor.fromPos = new Vector2(100, -300);
        attractor.attractorPos = new Vector2(100, 200);
        int landed = 0;
        CastleFlyEffectManager.Singleton.AddFlyPartileWithAttractor(attractor, "EnergyGet", () => landed++);
        Player.Wait(3);
        Assert.Equal(1, landed);
        Assert.Equal(0, CastleFlyEffectManager.Singleton.GetFlyingEffectCount());
    }

    // A reverse particle (the mission stars' trail) flies down to its target before it is removed.
    [Fact]
    public void ReverseParticleFliesToItsTarget() => FreshGame.Run(typeof(EffectTests), nameof(FlyReverseParticle));

    private static void FlyReverseParticle()
    {
        FreshGame.Start(SavedPlayer);
        FlyAttractor attractor = new FlyAttractor { attractor = new Vector2(0, -300), attractorAcc = 500, gravity = 100, startTime = Time.realtimeSinceStartup, startAttractWaitTime = 0.3f, startSpeed = new Vector2(0, 200) };
        int flying = FlyEffectManager.Singleton.GetFlyingEffectCount();
        int landed = 0;
        FlyEffectManager.Singleton.AddFlyPartileWithAttractorReverse(attractor, "StarsFly", Vector2.zero, () => landed++);
        Player.Frames(3);
        Assert.Equal(0, landed);
        Assert.Equal(flying + 1, FlyEffectManager.Singleton.GetFlyingEffectCount());
        Player.Wait(4);
        Assert.Equal(1, landed);
        Assert.Equal(flying, FlyEffectManager.Singleton.GetFlyingEffectCount());
    }

    // Counted flyers, up and down, each report their own number when they land.
    [Fact]
    public void CountedFlyersReportTheirOwnNumbers() => FreshGame.Run(typeof(EffectTests), nameof(FlyCounted));

    private static void FlyCounted()
    {
        FreshGame.Start(SavedPlayer);
        Camera camera = GlobalVars.cameraUI.GetComponent<Camera>();
        Transform from = new GameObject("From").transform;
        Transform to = new GameObject("To").AddComponent<UISprite>().transform;
        from.parent = GameObject.Find("NGUIRootUI/CenterAnchor").transform;
        to.parent = from.parent;
        // About 250 pixels apart on the screen, the target above.
        from.localPosition = new Vector3(0, -2, 0);
        to.localPosition = new Vector3(0, 2, 0);
        foreach (EffectCase moveCase in new[] { EffectCase.Attractor, EffectCase.AttractorReverse })
        {
            List<int> landed = new List<int>();
            // 6 gives three flyers.
            FlyEffectManager.Singleton.PlayFlyEffectWithCount(camera, from, to, 6, (count, index) => landed.Add(index), moveCase);
            Player.Wait(5);
            landed.Sort();
            Assert.Equal(new[] { 1, 2, 3 }, landed);
        }
    }

    // A scaled flight with a start delay calls back once its tween, after the delay, is done.
    [Fact]
    public void DelayedScaledFlightCallsBackAfterItsTween() => FreshGame.Run(typeof(EffectTests), nameof(FlyDelayed));

    private static void FlyDelayed()
    {
        FreshGame.Start(SavedPlayer);
        float start = Time.realtimeSinceStartup;
        float landedAt = 0;
        FlyEffectManager.Singleton.AddFlyEffectWithScale(EffectSprite.UISingleSpriteOnUI, "Coin", Vector2.zero, new Vector2(100, 100), Vector2.one, Vector2.one, 1, 1, 0.5f, 1, () => landedAt = Time.realtimeSinceStartup);
        Player.Wait(3);
        Assert.InRange(landedAt - start, 1.5f, 1.7f);
    }

    // The HUD's heart fly lands on the heart without a target animation and calls back once.
    [Fact]
    public void HudHeartFlyLands() => FreshGame.Run(typeof(EffectTests), nameof(FlyHearts));

    private static void FlyHearts()
    {
        FreshGame.Start(SavedPlayer);
        int ended = 0;
        HudManager.Instance.PlayFlyEffect(HudFlyEffect.Heart, GameObject.Find("NGUIRootUI/CenterAnchor/UIHud/BottomRight/PlayBtn").transform, 2, () => ended++);
        Player.Wait(5);
        Assert.Equal(1, ended);
    }

    private static FishEffect NewFish(System.Action beforeFly)
    {
        GameObject obj = new GameObject("Fish");
        obj.AddComponent<TweenPosition>();
        obj.AddComponent<TweenScale>();
        obj.AddComponent<TweenRotation>();
        FishEffect fish = obj.AddComponent<FishEffect>();
        fish.flyimg = new GameObject("Img").AddComponent<UISprite>();
        fish.anim = obj.AddComponent<Animator>();
        fish.destTrans = new GameObject("Dest").transform;
        fish.camera = GlobalVars.cameraUI.GetComponent<Camera>();
        fish.OnBeforeFly = beforeFly;
        return fish;
    }

    // A fish effect destroyed while it flies (the pool cleared) lets the next one fly.
    [Fact]
    public void FishDestroyedMidFlightLetsTheNextFly() => FreshGame.Run(typeof(EffectTests), nameof(DestroyFlyingFish));

    private static void DestroyFlyingFish()
    {
        FreshGame.Start(SavedPlayer);
        bool firstFlies = false;
        bool secondFlies = false;
        FishEffect first = NewFish(() => firstFlies = true);
        Player.Wait(1.2f);
        Assert.True(firstFlies);
        Object.Destroy(first.gameObject);
        NewFish(() => secondFlies = true);
        Player.Wait(1.5f);
        Assert.True(secondFlies);
    }

    // Belt sprites that don't loop each play their frames once from their own phase, then show the default.
    [Fact]
    public void FramedSpritesPlayTheirFramesOnce() => FreshGame.Run(typeof(EffectTests), nameof(PlayFramesOnce));

    private static void PlayFramesOnce()
    {
        Player.Setup(PlayerRun.Data(), SystemLanguage.English);
        List<UISprite> sprites = new List<UISprite>();
        List<HashSet<string>> shown = new List<HashSet<string>>();
        for (int i = 0; i < 4; i++)
        {
            GameObject obj = new GameObject("Belt" + i);
            sprites.Add(obj.AddComponent<UISprite>());
            FramedSprite framed = obj.AddComponent<FramedSprite>();
            framed.prefix = "Belt";
            framed.frameCount = 8;
            framed.frameRate = 10;
            framed.bLoop = false;
            shown.Add(new HashSet<string>());
        }
        for (int f = 0; f < 60; f++)
        {
            Player.Frames(1);
            for (int i = 0; i < sprites.Count; i++)
            {
                shown[i].Add(sprites[i].spriteName);
            }
        }
        for (int i = 0; i < sprites.Count; i++)
        {
            // Seven of the eight frames, then the default.
            Assert.Equal("Belt4", sprites[i].spriteName);
            shown[i].RemoveWhere(string.IsNullOrEmpty);
            Assert.True(shown[i].Count >= 7, string.Join(",", shown[i]));
        }
    }
}
