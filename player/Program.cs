// The console host: does Unity's part (starts the first scene, runs frames) and feeds typed commands to the game.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

static class Program
{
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
        // The first scene: an empty placeholder scene with the launcher.
        // new GameObject("Launcher").AddComponent<CastleAppLauncher>();
        using (TextReader commands = script != null ? File.OpenText(script) : Console.In)
        {
            Player.Run(commands, Console.Out);
        }
    }
}
