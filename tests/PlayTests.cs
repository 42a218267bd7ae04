/*
 * Plays levels through the scripted Run commands: drags between panel and board cells, key presses
 * and waits, then checks the board string, the panel counts, the sounds in the log and the saves
 * file. A level is a 100-character string; index m is cell x = 9 - m / 10, z = 9 - m % 10.
 * Uppercase letters mark tiles that start in the panel with a blank cell on the board, and a level
 * reached at its finish is saved.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// 41 blanks, then "[aaAaa!" from index 41, then 52 blanks; 'A' at index 44 maps to cell 5,5,
    /// the gap the tests drop the tile on.
    /// </summary>
    const string Tutorial = "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz[aaAaa!zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";

    /// <summary>A level string from tiles at board cells (x, z), blank elsewhere.</summary>
    static string Board(Dictionary<(int x, int z), char> cells)
    {
        string board = new string('z', 100);
        foreach (var cell in cells) board = WithTile(board, cell.Key.x, cell.Key.z, cell.Value);
        return board;
    }

    /// <summary>Where the panel button of a tile kind sits, in board units.</summary>
    string PanelButton(char tileChar)
    {
        // Gives the button's local x and z as "x z", ready to be used as the source of a drag
        // command.
        foreach (Transform child in Scene.TilePanel.transform)
        {
            if (child.GetComponent<TileButton>().TileChar == tileChar)
                return child.localPosition.x + " " + child.localPosition.z;
        }
        return null;
    }

    [Fact]
    public void FirstUnsolvedLevelTweensInWithItsPanelAfterTheIntro()
    {
        Start();

        Assert.Equal(1, Count("sound: Intro"));
        Assert.Equal(0, Scene.ListBox.CurrentLevelIndex);
        // The 'A' cell is blank because its tile waits in the panel as a lowercase 'a' button.
        Assert.Equal(Tutorial.Replace('A', 'z'), Board());
        Assert.Equal(1, Scene.TilePanel.GetTileButtonCount('a'));
        Assert.True(Scene.Outline.TutorialMode);
    }

    [Fact]
    public void TilesArePlacedMovedSwappedAndReturnedToThePanel()
    {
        // The two replacements give "[aaABa!", so both an 'a' tile for 5,5 and a 'b' tile for 5,4
        // start in the panel.
        File.WriteAllText(LevelsFile, "Two#" + Tutorial.Replace("Aaa!", "Aba!").Replace("aAb", "aAB") + "\n");
        Start();
        Assert.Equal(1, Scene.TilePanel.GetTileButtonCount('b'));

        // Cell 5,6 already holds an 'a', so the drop fails and the tile goes back to the panel.
        Run("drag 11 2 5 6", "wait 1");
        Assert.Equal(1, Scene.TilePanel.GetTileButtonCount('a'));
        Assert.Equal(1, Count("sound: InvalidTilePlace"));

        Run("drag 11 2 5 5", "drag " + PanelButton('b') + " 5 4", "wait 1");
        Assert.Equal(0, Scene.TilePanel.GetTileButtonCount('a'));
        Assert.Equal(Tutorial.Replace("Aaa!", "ABa!"), Board());

        // Dragging the placed 'A' onto the cell with 'B' swaps the two.
        Run("drag 5 5 5 4", "wait 1");
        Assert.Equal(Tutorial.Replace("Aaa!", "BAa!"), Board());

        // Dropping off the board sends 'A' back to the panel and leaves a blank behind.
        Run("drag 5 4 5 -3", "wait 1");
        Assert.Equal(1, Scene.TilePanel.GetTileButtonCount('a'));
        Assert.Equal(Tutorial.Replace("Aaa!", "Bza!"), Board());

        // Clear returns the remaining placed tile, 'B', to the panel as well.
        Run("click Container/Canvas/ClearButton", "wait 1");
        Assert.Equal(1, Scene.TilePanel.GetTileButtonCount('b'));
        Assert.Equal(Tutorial.Replace("Aaa!", "zza!"), Board());
    }

    [Fact]
    public void AWinSavesTicksAndLoadsTheNextLevel()
    {
        Start();
        Run("drag 11 2 5 5", "click Container/Canvas/SimulateButton", "wait 8");

        Assert.Contains("Tutorial#" + Tutorial, SavesText());
        Assert.Equal(1, Scene.ListBox.CurrentLevelIndex);
        Assert.Equal(Serializer.Levels[1].String, Scene.Level.CurrentLevelString);
        Assert.False(Scene.Level.IsSimulating);
        Assert.True(Scene.Buttons["Simulate"].IsVisible());
        Assert.Equal(1, Count("sound: Win"));

        // The next start begins at the first unsolved level, with the solved one ticked.
        Start();
        Assert.Equal(1, Scene.ListBox.CurrentLevelIndex);
        Run("click Container/Canvas/LeftPane/LevelsButton", "wait 1");
        Assert.True(Ticked(0));
        Assert.False(Ticked(1));
    }

    [Fact]
    public void ABallOffTheBoardStopsTheRunAndASecondPressStopsIt()
    {
        Start();
        // With the gap left open, the ball falls off, so the run ends with a fail sound and
        // nothing is saved.
        Run("key Space", "wait 4");
        Assert.False(Scene.Level.IsSimulating);
        int fails = Count("sound: Fail");
        Assert.True(fails > 0);
        Assert.Empty(SavesText());

        int starts = Count("sound: PlayButton"), stops = Count("sound: StopButton");
        // Pressing Space again within half a second stops the new run before it can fail, so the
        // fail count stays the same.
        Run("key Space", "wait 0.5");
        Assert.True(Scene.Level.IsSimulating);
        Assert.Equal(starts + 1, Count("sound: PlayButton"));
        Run("key Space", "wait 0.5");
        Assert.False(Scene.Level.IsSimulating);
        Assert.Equal(fails, Count("sound: Fail"));
        Assert.Equal(starts + 1, Count("sound: PlayButton"));
        Assert.Equal(stops + 1, Count("sound: StopButton"));
    }

    [Fact]
    public void ABallRollsAlongAColliderWithoutATile()
    {
        // The ledge is centred at z 6 with depth 3 in the level's local units, spanning 4.5 to
        // 7.5, well past the last tile at z 8; the test only checks that the run throws nothing.
        File.WriteAllText(LevelsFile, "Ledge#" + Board(new Dictionary<(int x, int z), char> { [(5, 9)] = '[', [(5, 8)] = 'a' }) + "\n");
        Start();
        var ledge = new GameObject("Ledge");
        ledge.transform.SetParent(Scene.Level.transform);
        ledge.transform.localPosition = new Vector3(5f, -0.4f, 6f);
        ledge.AddComponent<BoxCollider>().size = new Vector3(1f, 0.2f, 3f);
        Run("key Space", "wait 4");

        Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
    }

    [Theory]
    [InlineData("![aga")]          // a static block turns the ball back to the finish behind the start
    [InlineData("[akzzzz", "k")]   // the ball is teleported to the other teleport tile
    [InlineData("[lka!", "")]      // the yellow button switches the teleport tiles off
    [InlineData("[niaaaja!", "")]  // the red button lowers the block in the way
    [InlineData("[aD", "turn")]    // a turn tile sends the ball along x
    [InlineData("[aBha!", "")]     // a small bounce hops over a half block
    [InlineData("[amzza!", "")]    // a big bounce jumps over a gap
    public void TheBallReachesTheFinishThroughEachKindOfTile(string column, string other = "")
    {
        var cells = new Dictionary<(int x, int z), char>();
        // The column runs from the start at 5,9 down in z, character i at 5,9 - i.
        for (int i = 0; i < column.Length; i++) cells[(5, 9 - i)] = column[i];
        if (other == "k") { cells[(2, 5)] = 'k'; cells[(2, 4)] = 'a'; cells[(2, 3)] = '!'; }
        // A lone teleport at 2,7, away from the column.
        if (other == "") { cells[(2, 7)] = 'k'; }
        if (other == "turn") { cells[(4, 7)] = 'a'; cells[(3, 7)] = '!'; }
        string level = Board(cells);
        File.WriteAllText(LevelsFile, "Kind#" + level + "\n");
        Start();

        // Only the first uppercase tile is placed; e.g. "[aD" puts 'D' at index 42, which maps to
        // 9 - 4 = 5 and 9 - 2 = 7, cell 5,7.
        int m = level.IndexOfAny("ABCDEFGHIJKLMN".ToCharArray());
        if (m >= 0)
        {
            // Panel buttons are looked up by the lowercase letter of the tile kind.
            Run(string.Format("drag {0} {1} {2}", PanelButton(char.ToLower(level[m])), 9 - m / 10, 9 - m % 10));
        }
        Run("key Space", "wait 10");

        Assert.Contains("Kind#" + level, SavesText());
    }
}
