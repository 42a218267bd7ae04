/*
 * Drives the level list, the editor and the settings box through the scripted Run commands,
 * checking the current view, the board string, the levels file and the saves after each step. A
 * board is a 100-character string, one character per cell, and the editor starts from all 'a'. The
 * levels file and the saves persist between Start calls within a test, which the file-writing test
 * relies on to see its new levels again.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ListAndEditorTests : GameTest
{
    /// <summary>
    /// List entries sit under Grid and are named by their level index, e.g. Item + "2".
    /// </summary>
    const string Item = "Container/Canvas/LeftPane/ListBox/Grid/";

    [Fact]
    public void TheListLoadsAChosenLevelAndTheArrowsStepThroughLevels()
    {
        Start();
        Run("click Container/Canvas/LeftPane/LevelsButton", "wait 1");
        Assert.Equal(SceneManager.View.TwitterList, Scene.CurrentView);
        Assert.Equal("Hop", GameObject.Find(Item + "2/Text").GetComponent<Text>().text);

        Run("click " + Item + "2", "wait 2");
        // Clicking entry 2 loads that level's board into play.
        Assert.Equal(Serializer.Levels[2].String, Scene.Level.CurrentLevelString);

        Run("key Escape", "wait 1");
        Assert.Equal(SceneManager.View.Play, Scene.CurrentView);
        // From level 2, LeftArrow loads level 1 and RightArrow comes back to index 2.
        Run("key LeftArrow", "wait 2");
        Assert.Equal(Serializer.Levels[1].String, Scene.Level.CurrentLevelString);
        Run("key RightArrow", "wait 2");
        Assert.Equal(2, Scene.ListBox.CurrentLevelIndex);
    }

    [Fact]
    public void TheEditorLocksTilesPreviewsAndKeepsItsBoard()
    {
        string board = new string('a', 100);
        Start();
        Run("click Container/Canvas/LeftPane/EditButton", "wait 2");
        Assert.Equal(SceneManager.View.Edit, Scene.CurrentView);
        // The editor's panel offers a hundred 'n' tiles, one per board cell.
        Assert.Equal(100, Scene.TilePanel.GetTileButtonCount('n'));
        Assert.Equal(board, Board());

        // Tapping cell 5,7 and pressing Tab turns its 'a' into 'A'; the lock button below turns it
        // back.
        Run("tap 5 7", "key Tab");
        Assert.Equal(WithTile(board, 5, 7, 'A'), Board());
        Run("click Container/Canvas/ToggleLockButton", "wait 0.5");
        Assert.Equal(board, Board());

        // A tile dragged off the board leaves a blank tile behind.
        board = WithTile(board, 5, 6, 'z');
        // The target z of -3 lies off the board, so the tile at 5,6 is taken away.
        Run("drag 5 6 5 -3", "wait 1");
        Assert.Equal(board, Board());

        Run("click Container/Canvas/PreviewButton", "wait 2");
        Assert.Equal(SceneManager.View.Preview, Scene.CurrentView);
        Assert.False(Scene.Buttons["Simulate"].IsVisible());
        Run("key Escape", "wait 2");
        Assert.Equal(SceneManager.View.Edit, Scene.CurrentView);
        Assert.Equal(board, Board());

        Run("key Escape", "wait 2");
        Assert.Equal(SceneManager.View.Play, Scene.CurrentView);
        // LeftControl in play reopens the editor, which still has the board left at the last edit.
        Run("key LeftControl", "wait 2");
        Assert.Equal(board, Board());
    }

    [Fact]
    public void EditorKeysAndClearRefillTheBoard()
    {
        Start();
        // LeftControl opens the editor and Insert fills every cell with 'z'.
        Run("key LeftControl", "wait 2", "key Insert", "wait 2");
        Assert.Equal(new string('z', 100), Board());
        Run("click Container/Canvas/ClearEditorButton", "wait 2");
        Assert.Equal(new string('a', 100), Board());
        // Insert then Delete ends on all 'a' again, the same board as Clear gives.
        Run("key Insert", "wait 2", "key Delete", "wait 2");
        Assert.Equal(new string('a', 100), Board());
    }

    [Fact]
    public void ReturnWritesTheBoardIntoTheLevelsFileAndTheList()
    {
        Start();
        Run("key LeftControl", "wait 2", "key Insert", "wait 2", "key Return");
        Run("key Return");

        // Two Return presses add two levels, named "foo 0" and "foo 1", after the three already
        // there, giving five.
        Assert.Equal(5, Serializer.Levels.Length);
        Assert.Equal("foo 0", Serializer.Levels[3].Name);
        Assert.Equal("foo 1", Serializer.Levels[4].Name);
        Assert.Equal(new string('z', 100), Serializer.Levels[3].String);
        // Boards are written to the levels file uncompressed, one "name#board" line each.
        Assert.EndsWith("foo 1#" + new string('z', 100) + "\n", File.ReadAllText(LevelsFile));

        // A fresh Start rereads the levels file, so the new level shows in the list as entry 3.
        Start();
        Run("click Container/Canvas/LeftPane/LevelsButton", "wait 1", "click " + Item + "3", "wait 2");
        Assert.Equal("foo 0", GameObject.Find(Item + "3/Text").GetComponent<Text>().text);
        Assert.Equal(new string('z', 100), Board());
    }

    [Fact]
    public void ReturnInPlayWritesTheLastCellEmptyWhileItsTileWaitsInThePanel()
    {
        // String index 0 is cell 9,9 by the mapping x = 9 - m / 10, z = 9 - m % 10, so the 'A'
        // starts in the panel and its cell is written as 'z'.
        File.WriteAllText(LevelsFile, "Edge#A" + new string('a', 99) + "\n");
        Start();
        Run("key Return");

        Assert.EndsWith("foo 0#z" + new string('a', 99) + "\n", File.ReadAllText(LevelsFile));
    }

    [Fact]
    public void DeletingSavesAfterConfirmationClearsTheTicks()
    {
        Start();
        // Space starts the run here instead of the Simulate button, and 8 seconds is long enough
        // to reach the finish.
        Run("drag 11 2 5 5", "key Space", "wait 8", "click Container/Canvas/LeftPane/LevelsButton", "wait 1");
        Assert.True(Ticked(0));
        Run("key Escape", "wait 1");

        Run("click Container/Canvas/SettingsButton", "wait 1");
        Assert.Equal(SceneManager.View.Settings, Scene.CurrentView);
        // Delete alone only asks; Yes confirms and empties both the records and the saves file.
        Run("click Container/Canvas/SettingsBox/Mask/Anchor/Delete", "click Container/Canvas/SettingsBox/Mask/Anchor/Yes");
        Assert.Empty(Scene.SaveManager.Records);
        Assert.Empty(SavesText());
        Assert.Equal("Saves deleted", Scene.Popup.Text);

        Run("key Escape", "wait 1");
        Assert.Equal(SceneManager.View.Play, Scene.CurrentView);
        Run("click Container/Canvas/LeftPane/LevelsButton", "wait 1");
        Assert.False(Ticked(0));
    }
}
