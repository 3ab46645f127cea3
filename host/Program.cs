// The host: does Unity's part for the game's scripts. It registers the build list, builds each scene in code
// (Scenes), loads scene 0, runs frames and plays from commands on standard input until its end.
// Usage: dotnet run --project host [save file]    (the save defaults to playerprefs.save here)
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static void Main(string[] args)
    {
        // Numbers print with a dot whatever the machine's culture; wait and draw also parse with
        // the invariant culture explicitly.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        PlayerPrefs.path = args.Length > 0 ? args[0] : "playerprefs.save";
        Scenes.Register();
        // Subscribed before Boot, so the scene loaded at boot is printed too.
        Engine.SceneLoading += index => Console.WriteLine("== scene " + index + ": " + SceneUtility.GetScenePathByBuildIndex(index));
        Engine.Boot();
        Engine.Frame();  // the first frame is shown before the player can touch it
        // Reads commands until standard input ends, then quits.
        for (string line; (line = Console.ReadLine()) != null;) Command(line.Trim());
        Engine.Quit();
    }

    public static void Command(string line)
    {
        // Splits into at most two parts: "draw 0,1 1,1" gives "draw" and "0,1 1,1".
        var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are skipped without an echo.
        if (words.Length == 0 || line.StartsWith("#")) return;
        string rest = words.Length > 1 ? words[1].Trim() : "";
        Console.WriteLine("> " + line);
        // Any exception is printed with its command line, and reading goes on.
        try
        {
            switch (words[0])
            {
                case "wait": Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "click": Click(rest); break;
                case "draw": Draw(rest); break;
                case "show": Show(rest); break;
                case "prefs": foreach (var key in PlayerPrefs.All()) Console.WriteLine(key.Key + " = " + key.Value); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) { Console.WriteLine("EXCEPTION in " + line + ": " + e); }
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    /// <summary>
    /// Matches whole trailing names: "/" plus path must end the object's path, so "Play" finds
    /// "Canvas/Play" but not "Canvas/Replay". Several objects can match.
    /// </summary>
    static GameObject[] Find(string path) => Engine.Objects().Where(g => ("/" + PathOf(g.transform)).EndsWith("/" + path)).ToArray();

    static void Click(string path)
    {
        // Clicks the first active match that has a Button; a false result from Click is reported
        // as disabled.
        var button = Find(path).Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null);
        if (button == null) Console.WriteLine("no active button at " + path);
        else if (!button.Click()) Console.WriteLine("button " + path + " is disabled");
    }

    static void Show(string path)
    {
        var found = Find(path);
        if (found.Length == 0) Console.WriteLine("no object at " + path);
        foreach (var g in found)
        {
            var text = g.GetComponent<Text>();
            Console.WriteLine(PathOf(g.transform) + ": " + (g.activeInHierarchy ? "active" : "inactive") + (text == null ? "" : " \"" + text.text.Replace("\n", "\\n") + "\""));
        }
    }

    static void Draw(string points)
    {
        var camera = Camera.main;
        if (camera == null) { Console.WriteLine("no camera to draw in"); return; }
        // Points are "x,y" world pairs separated by spaces, turned into screen positions with the
        // main camera.
        var screen = points.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(','))
            .Select(p => camera.WorldToScreenPoint(new Vector3(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture), 0))).ToList();
        // Runs one frame per point with the button held, then releases at the last point and runs
        // one more frame. An empty list makes Last throw, which Command prints.
        foreach (var point in screen) { Input.SetMouse(new Vector3(point.x, point.y, 0), true); Engine.Frame(); }
        Input.SetMouse(new Vector3(screen.Last().x, screen.Last().y, 0), false);
        Engine.Frame();
    }
}
