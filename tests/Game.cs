using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game booted once in this process through the host's scenes, as the player loop runs it. The tests of
// the "engine" collection share it one at a time; each sets up the state it relies on.
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection : ICollectionFixture<Game> { }

public class Game
{
    public Game()
    {
        // Each process gets its own save file, so runs never read each other's or a leftover one.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "water-" + Guid.NewGuid().ToString("N") + ".save");
        Scenes.Register();
        Engine.Boot();
        // Half a second of frames lets the boot reach its first scene.
        Engine.Run(0.5f);
    }

    public static int Scene => SceneManager.GetActiveScene().buildIndex;

    public static void Level(int level)
    {
        MasterFlow.LoadLevel(level, MasterFlow.SceneTransition.Hardcut);
        Engine.Run(0.5f);
    }

    public static void Menu(MasterFlow.MenuScene menu)
    {
        MasterFlow.LoadScene(menu, MasterFlow.SceneTransition.Hardcut);
        Engine.Run(0.5f);
    }

    /// <summary>What the game prints while it does that.</summary>
    public static string Output(Action act)
    {
        var before = Console.Out;
        var output = new StringWriter();
        // Console.Out is restored even if act throws, so later output is not captured here.
        Console.SetOut(output);
        try { act(); }
        finally { Console.SetOut(before); }
        return output.ToString();
    }
}
