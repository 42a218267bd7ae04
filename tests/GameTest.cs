using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game as the start program does, in temporary data and saves folders holding a copy of the
/// built-in levels, and drives it with the start's typed commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
    protected readonly string Saves = Path.Combine(Path.GetTempPath(), "game-saves-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> Log = new List<string>();

    protected string LevelsFile
    {
        get { return Path.Combine(Data, "Resources", "Levels", "levels.txt"); }
    }

    protected GameTest()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(LevelsFile));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", "Levels", "levels.txt"), LevelsFile);
        Engine.Output = Log.Add;
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        Engine.Output = Console.WriteLine;
        Directory.Delete(Data, true);
        if (Directory.Exists(Saves)) Directory.Delete(Saves, true);
    }

    protected SceneManager Scene
    {
        get { return GameObject.Find("Container").GetComponent<SceneManager>(); }
    }

    /// <summary>Starts the game and skips the intro with a tap, as a player would.</summary>
    protected void Start()
    {
        Program.Start(Data, Saves);
        Run("tap 5 5", "wait 1.5");
    }

    /// <summary>Runs typed commands as the start does, each followed by a tenth of a second.</summary>
    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Command(command);
            Engine.Run(0.1f);
        }
    }

    /// <summary>The board as the level string that the editor would save.</summary>
    protected string Board()
    {
        return Serializer.GetStringFromLevel(Scene.Level.gameObject);
    }

    /// <summary>The board with a tile at cell (x, z), in the level string's order.</summary>
    protected static string WithTile(string board, int x, int z, char tile)
    {
        char[] s = board.ToCharArray();
        s[(9 - x) * 10 + 9 - z] = tile;
        return new string(s);
    }

    protected string SavesText()
    {
        return File.ReadAllText(Path.Combine(Saves, "Saves.txt"));
    }

    /// <summary>Whether the list item shows its tick (shown ticks are scaled up from zero).</summary>
    protected static bool Ticked(int item)
    {
        return GameObject.Find("Container/Canvas/LeftPane/ListBox/Grid/" + item + "/Tick").transform.localScale.x > 0.5f;
    }

    protected int Count(string line)
    {
        return Log.FindAll(l => l == line).Count;
    }
}
