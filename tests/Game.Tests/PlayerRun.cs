using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

// The player runs in a process of its own for each script, so every run starts the game afresh.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the player (player/) on a script in a fresh data folder, as `dotnet run --project player` does,
// and gives back what it printed and what the game saved.
internal sealed class PlayerRun
{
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

    public static PlayerRun Start(string script, string dataDir = null)
    {
        PlayerRun run = new PlayerRun { DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "castle-" + Guid.NewGuid().ToString("N")) };
        string scriptFile = Path.Combine(Path.GetTempPath(), "castle-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(scriptFile, script.Replace("\r", ""));
        ProcessStartInfo start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        start.ArgumentList.Add(typeof(Program).Assembly.Location);
        start.ArgumentList.Add("--data");
        start.ArgumentList.Add(run.DataDir);
        start.ArgumentList.Add("--script");
        start.ArgumentList.Add(scriptFile);
        using (Process process = Process.Start(start))
        {
            var error = process.StandardError.ReadToEndAsync();
            run.Output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            run.Output += error.Result;
        }
        File.Delete(scriptFile);
        Assert.DoesNotContain("Exception", run.Output);
        Assert.DoesNotContain("error:", run.Output);
        return run;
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
