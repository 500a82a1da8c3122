// The console host: does Unity's part (starts the first scene, runs frames) and feeds typed commands to the game.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using StandIn.Cloud;

public static class Program
{
    // Unity's part of the scenes, whose files are not here: the first scene holds the device settings
    // and the launcher, and the map scene starts MapGlobal on its MapRoot.
    public static void StartGame()
    {
        SceneManager.AddScene("Map", "MapRoot", typeof(MapGlobal));
        GameObject launcher = new GameObject("Launcher");
        launcher.AddComponent<CastleEnviroment>();
        launcher.AddComponent<CastleAppLauncher>();
    }


    static void Main(string[] args)
    {
        string data = "data";
        string lang = "English";
        string script = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--data": data = args[i + 1]; break;
                case "--lang": lang = args[i + 1]; break;
                case "--script": script = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return;
            }
        }
        Player.Setup(data, (SystemLanguage)Enum.Parse(typeof(SystemLanguage), lang, true));
        // The cloud save server stand-in, at the address of the CloudUrl setting.
        CloudServer.Start(8765);
        StartGame();
        using (TextReader commands = script != null ? File.OpenText(script) : Console.In)
        {
            Player.Run(commands, Console.Out);
        }
        CloudServer.Stop();
    }
}
