// The console host: does Unity's part (starts the first scene, runs frames) and feeds typed commands to the game.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using StandIn.Cloud;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

public static class Program
{
    // Unity's part of the scenes and prefabs, whose files are not here: the first scene holds the device
    // settings and the launcher, the map scene starts MapGlobal on its MapRoot and holds a building marker
    // for each building group on its terrain, the mission window holds the three tab layouts that it counts,
    // the energy ring's animator has its two states, and each story is the empty story (NewPlayer's first asks for a name).
    public static void StartGame()
    {
        SceneManager.AddScene("Map", "MapRoot", root =>
        {
            // The scene's art: a screen-sized map root and the map image, 3000x2000 (no game data states its size).
            root.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
            root.transform.Find("MapTerrain/StaticTerrainLayer").GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(3000, 2000);
            root.AddComponent<MapGlobal>();
            for (EBuildingGroup group = 0; group < EBuildingGroup.Max; group++)
            {
                GameObject mark = new GameObject(group + "Mark");
                mark.transform.SetParent(root.transform.Find("MapTerrain"), false);
                mark.AddComponent<BuildingMark>().buildingGroup = group;
            }
        });
        Player.AddPrefabChildren("UIMission", "Tab/Child0", "Tab/Child1", "Tab/Child2");
        // A story's content is not here: each story is the empty story, one state that ends it as the game's own action does.
        Player.AddPrefabForm("Map/Story/", story => story.GetComponent<PlayMakerFSM>().Fsm.AddState("End", new FsmStoryFinish()));
        // The NewPlayer story holds the name step: the game's name window, which can't be closed without a name, then the end.
        Player.AddPrefabForm("Map/Story/NewPlayer", story =>
        {
            Fsm fsm = story.GetComponent<PlayMakerFSM>().Fsm;
            fsm.AddState("Name", new NameStep()).AddTransition(Fsm.FinishedEvent, "End");
            fsm.AddState("End", new FsmStoryFinish());
        });
        // The energy ring's controller: "full" takes it to Ready and back to Normal, which the game's own EnergyAnimController hears.
        Player.AddPrefabForm("UIPrefab/UIGameHead", head =>
        {
            Animator ring = head.transform.Find("EnergyItemGroup").GetComponent<Animator>();
            EnergyAnimController states = ScriptableObject.CreateInstance<EnergyAnimController>();
            ring.AddState("Ready", "full", true, states);
            ring.AddState("Normal", "full", false, states);
        });
        GameObject launcher = new GameObject("Launcher");
        launcher.AddComponent<CastleEnviroment>();
        launcher.AddComponent<CastleAppLauncher>();
    }


    static void Main(string[] args)
    {
        string data = "data";
        string lang = "English";
        string script = null;
        string cloud = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--data": data = args[i + 1]; break;
                case "--lang": lang = args[i + 1]; break;
                case "--script": script = args[i + 1]; break;
                case "--cloud": cloud = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return;
            }
        }
        Player.Setup(data, (SystemLanguage)Enum.Parse(typeof(SystemLanguage), lang, true));
        // The cloud save server stand-in, at the address of the CloudUrl setting, keeping its saves in a file
        // (by default beside the data folder, so that players of other data folders there share it).
        ConfigOperator config = new ConfigOperator("Config/CustomConfig");
        config.Read();
        CloudServer.Start(new Uri(config.GetStringValue("CloudUrl")).Port, cloud ?? Path.GetFullPath(Path.Combine(data, "..", "cloud.json")));
        StartGame();
        using (TextReader commands = script != null ? File.OpenText(script) : Console.In)
        {
            Player.Run(commands, Console.Out);
        }
        CloudServer.Stop();
    }

    // The story's call to the name window: done when the window hides.
    private class NameStep : FsmStateAction
    {
        public override void OnEnter()
        {
            UIChangeName.Show(Finish, false);
        }
    }
}
