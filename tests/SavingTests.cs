/*
 * Checks the board compressor and the save records against a fresh temporary data folder for each
 * test instance, removed afterwards. A character is followed by its repeat count, capped at 99, so
 * 100 'a' become "a99a". Saving the same level twice keeps one record.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SavingTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public SavingTests()
    {
        Directory.CreateDirectory(folder);
        Application.persistentDataPath = folder;
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    [Fact]
    public void CompressedBoardsComeBackWhole()
    {
        string editorBoard = new string('a', 100);
        Assert.Equal("a99a", StringCompressor.Compress(editorBoard));
        Assert.Equal(editorBoard, StringCompressor.Decompress(StringCompressor.Compress(editorBoard)));

        string board = new string('z', 41) + "[aaAaa!" + new string('z', 52);
        Assert.Equal("z41[a2Aa2!z52", StringCompressor.Compress(board));
        Assert.Equal(board, StringCompressor.Decompress("z41[a2Aa2!z52"));
    }

    [Fact]
    public void SavesAreKeptInTheFileAndCleared()
    {
        var saves = new SaveManager(null);
        saves.SaveLevel("Corner", "a9b");
        saves.SaveLevel("Corner", "a9b");
        Assert.True(saves.LevelIsSaved("Corner", "a9b"));
        Assert.False(saves.LevelIsSaved("Corner", "a9c"));

        var reread = new SaveManager(null);
        Assert.Single(reread.Records);
        Assert.True(reread.LevelIsSaved("Corner", "a9b"));

        reread.Clear();
        Assert.Empty(new SaveManager(null).Records);
    }
}
