using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Newtonsoft.Json.Linq;
using StandIn.Cloud;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The game's statics live for a whole process (or a FreshGame run), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the player (player/) on a script in a fresh data folder, as `dotnet run --project player` does,
// and gives back what it printed and what the game saved. It runs in a process of its own, or, inside
// FreshGame.Run (fresh statics already), in this one, so that the test can set stand-ins' test switches first.
internal sealed class PlayerRun
{
    // From the title to the map: the LoginBtn, then the map's first second.
    public const string Login = "frames 10\nclick NGUIRootUI/CenterAnchor/UILogin/LoginBtn\nframes 60\n";

    // A new player's NewPlayer story asks for a name; once it is given the story ends and pops up the mission window.
    public const string Named = "type NGUIRootUI/CenterAnchor/UIChangeName/NameTxt Kitty\nclick NGUIRootUI/CenterAnchor/UIChangeName/OKBtn\nframes 30\n";

    // The name that, given in the NewPlayer story, switches on the developer panel.
    public const string Developer = "ZytShAcK_10_3614";

    // A new player's way to the map: named, then the mission window is closed.
    public const string ToMap = Login + Named + "click NGUIRootUI/CenterAnchor/UIMission/CloseBtn\nframes 30\n";

    public string Output;
    public string DataDir;

    public JObject Prefs
    {
        get
        {
            string file = Path.Combine(DataDir, "PlayerPrefs.json");
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
        }
    }

    // A fresh data folder; with prefsJson, holding that saved player (its PlayerPrefs.json).
    public static string Data(string prefsJson = null)
    {
        string dir = Path.Combine(Path.GetTempPath(), "castle-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        if (prefsJson != null)
        {
            File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), prefsJson);
        }
        return dir;
    }

    // The cloud server keeps its saves in cloudFile, by default in the run's own data folder.
    public static PlayerRun Start(string script, string dataDir = null, string cloudFile = null)
    {
        PlayerRun run = new PlayerRun { DataDir = dataDir ?? Data() };
        string scriptFile = Path.Combine(Path.GetTempPath(), "castle-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(scriptFile, script.Replace("\r", ""));
        string[] args = { "--data", run.DataDir, "--script", scriptFile, "--cloud", cloudFile ?? Path.Combine(run.DataDir, "cloud.json") };
        if (FreshGame.Running)
        {
            int from = FreshGame.Output.Length;
            FreshGame.Call(typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static), new object[] { args });
            run.Output = FreshGame.Output.Substring(from);
        }
        else
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", [typeof(Program).Assembly.Location, .. args])
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            using (Process process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                run.Output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                run.Output += error.Result;
            }
        }
        File.Delete(scriptFile);
        FreshGame.AssertNoErrors(run.Output);
        return run;
    }

    // The player on another device signed in with this run's token, on this run's cloud saves.
    public PlayerRun OnAnotherDevice(string script)
    {
        return Start(script, Data("{\"kiitoken\":\"" + Prefs["kiitoken"] + "\"}"), Path.Combine(DataDir, "cloud.json"));
    }

    // The printed hierarchy that the `show` command right after the given command printed.
    public string ShownAfter(string command)
    {
        int at = Output.IndexOf("> " + command + "\n", StringComparison.Ordinal);
        Assert.True(at >= 0, "no '" + command + "' in the output");
        int show = Output.IndexOf("> show", at + 1, StringComparison.Ordinal);
        int end = Output.IndexOf("\n> ", show + 1, StringComparison.Ordinal);
        return end < 0 ? Output.Substring(show) : Output.Substring(show, end - show);
    }
}

// Runs a test's static method with the game, its stand-ins, the player and the tests loaded afresh,
// so the game's statics start as in a new process; there the method drives the game with
// UnityEngine.StandIn.Player (or PlayerRun.Start). As with the player, nothing may fail or print an exception.
internal static class FreshGame
{
    private static StringWriter s_output;
    private static bool s_cloud;

    public static bool Running
    {
        get { return s_output != null; }
    }

    // What the game printed so far in this run.
    public static string Output
    {
        get { return s_output.ToString(); }
    }

    // Gives back the run's data folder, so that a test may start the player again on what was saved;
    // args are the method's (strings, as they cross into the fresh load).
    public static string Run(Type testClass, string method, params string[] args)
    {
        Assembly tests = new FreshLoad().LoadFromAssemblyPath(typeof(FreshGame).Assembly.Location);
        return (string)Call(tests.GetType(nameof(FreshGame)).GetMethod(nameof(RunHere), BindingFlags.NonPublic | BindingFlags.Static), testClass.FullName, method, args);
    }

    private static string RunHere(string testClass, string method, string[] args)
    {
        TextWriter console = Console.Out;
        s_output = new StringWriter();
        Console.SetOut(s_output);
        try
        {
            Call(typeof(FreshGame).Assembly.GetType(testClass).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static), args);
        }
        finally
        {
            Console.SetOut(console);
            if (s_cloud)
            {
                CloudServer.Stop();
            }
        }
        AssertNoErrors(Output);
        return Application.persistentDataPath;
    }

    // Starts the game on a saved player (with the cloud save server, as the player has it, if asked),
    // presses the title's LoginBtn and runs the given frames (the map's first second); a new player gives a name.
    public static void Start(string prefsJson, int frames = 60, bool cloud = false)
    {
        Player.Setup(PlayerRun.Data(prefsJson), SystemLanguage.English);
        if (cloud)
        {
            CloudServer.Start(8765);
            s_cloud = true;
        }
        Program.StartGame();
        Player.Frames(10);
        Player.Click("NGUIRootUI/CenterAnchor/UILogin/LoginBtn");
        Player.Frames(frames);
        // A new player's story asks for a name first.
        if (StoryManager.Singleton.CurrentStory == "NewPlayer")
        {
            Player.Type("NGUIRootUI/CenterAnchor/UIChangeName/NameTxt", "Kitty");
            Player.Click("NGUIRootUI/CenterAnchor/UIChangeName/OKBtn");
            Player.Frames(30);
        }
    }

    // Invokes a static method; what it throws (an assertion failure) comes out as itself.
    public static object Call(MethodInfo method, params object[] args)
    {
        try
        {
            return method.Invoke(null, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
    }

    public static void AssertNoErrors(string output)
    {
        Assert.DoesNotContain("Exception", output);
        Assert.DoesNotContain("error:", output);
    }

    private sealed class FreshLoad : AssemblyLoadContext
    {
        public FreshLoad() : base(true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            bool own = name.Name == "Assembly-CSharp" || name.Name == "Stubs" || name.Name == "Player" || name.Name == "Game.Tests";
            return own ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }
    }
}
