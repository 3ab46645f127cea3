using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// Runs the host as its players do: a process with its own save file and commands on standard input.
static class Play
{
    public const string OpenFirstLevel = "click worldButton_Forest/levelButton_0";
    public const string WinLoop = "draw -1.2,0.6 1.2,0.6 1.2,1.6 -1.2,1.6";
    public const string Flood = "draw -1.4,0.5 1.4,0.5 1.4,3.5 -1.4,3.5";

    /// <summary>A save file holding these keys (ints, or strings) beside the save-code version, or none.</summary>
    public static string Save(params (string key, object value)[] keys)
    {
        // A fresh name per call, so hosts run side by side never share a save file.
        var path = Path.Combine(Path.GetTempPath(), "water-" + Guid.NewGuid().ToString("N") + ".save");
        // With no keys no file is written, and the host starts from a save that does not exist.
        if (keys.Length > 0)
            File.WriteAllLines(path, keys.Append(("beta_v1.0b", 1)).Select(k => k.key + "\t" + (k.value is int ? "i" : "s") + "\t" + k.value));
        return path;
    }

    public static string RunOn(string save, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        start.ArgumentList.Add(save);
        using var host = Process.Start(start);
        // Reading starts before any command is written, so a host that fills its output pipe
        // cannot block while input is still being sent.
        var output = host.StandardOutput.ReadToEndAsync();
        foreach (var command in commands) host.StandardInput.WriteLine(command);
        // Closing input gives the host end of file after the last command.
        host.StandardInput.Close();
        Assert.True(host.WaitForExit(180000), "the host did not quit");
        Assert.DoesNotContain("EXCEPTION", output.Result);
        return output.Result;
    }

    public static string Run(params string[] commands) => RunOn(Save(), commands);

    /// <summary>The output from the nth echo of that command on.</summary>
    public static string After(this string output, string command, int nth = 1)
    {
        int at = -1;
        // Each search starts one past the last match, so nth 2 finds the second echo. The trailing
        // newline stops a longer command from matching. An nth below 1 always fails the assert.
        for (int i = 0; i < nth; i++) at = output.IndexOf("> " + command + "\n", at + 1, StringComparison.Ordinal);
        Assert.True(at >= 0, "no echo of " + command);
        return output.Substring(at);
    }

    /// <summary>
    /// Splitting "aXbXc" on "X" gives three pieces, so two occurrences.
    /// </summary>
    public static int Count(this string output, string text) => output.Split(text).Length - 1;
}
