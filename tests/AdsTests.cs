/*
 * Checks the ad and rating behaviour by writing a two-level levels file and a saves file before
 * starting the game, then reading the log the engine prints. The output hook keeps every line and,
 * at the moment the ad line is printed, records whether the buttons were hidden, so the state
 * during the ad is told apart from the state after it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 11 and 12: ads after more than 10 saves, the rating event on the last built-in level.</summary>
public class AdsTests : GameTest
{
    // Two built-in levels, each solved by dropping the panel's one tile on the gap at 5,5.
    static readonly string TutorialBoard = new string('z', 41) + "[aaAaa!" + new string('z', 52);
    static readonly string[] AdButtons = { "Settings", "Levels", "Edit", "Simulate", "Clear" };

    /// <summary>
    /// Stays null when the ad line is never printed, which is what the no-ad test checks.
    /// </summary>
    bool? buttonsHiddenDuringAd;

    public AdsTests()
    {
        File.WriteAllText(LevelsFile, "One#" + TutorialBoard + "\nTwo#" + TutorialBoard + "\n");
        Engine.Output = line =>
        {
            if (line == "Unity Ads: ad shown")
                buttonsHiddenDuringAd = AdButtons.All(b => !Scene.Buttons[b].IsVisible());
            Log.Add(line);
        };
    }

    void SavedRecords(params string[] records)
    {
        Directory.CreateDirectory(Saves);
        File.WriteAllLines(Path.Combine(Saves, "Saves.txt"), records);
    }

    static string[] OldRecords(int count)
    {
        // Each record is "name#board"; "a99a" is the compressed 100-cell all-'a' board, as the
        // compressor test shows.
        return Enumerable.Range(1, count).Select(i => "Old" + i + "#a99a").ToArray();
    }

    void SolveCurrentLevel()
    {
        Run("drag 11 2 5 5", "click Container/Canvas/SimulateButton", "wait 7");
    }

    [Fact]
    public void WinWithAnAdDueHidesTheButtonsUntilTheAdHasFinished()
    {
        // Eleven records is one more than ten, so an ad can fall due.
        SavedRecords(OldRecords(11));
        Start();
        // Two wins of the countdown of three have gone by; the next win ends it.
        Scene.IncrementCounterAndShowAd();
        Scene.IncrementCounterAndShowAd();
        Assert.Equal(0, Count("Unity Ads: ad shown"));

        SolveCurrentLevel();

        Assert.Equal(1, Count("Unity Ads: ad shown"));
        Assert.Equal(1, Count("Ad Colony Ad Finished"));
        Assert.True(buttonsHiddenDuringAd);
        Assert.All(AdButtons, b => Assert.True(Scene.Buttons[b].IsVisible()));
    }

    [Fact]
    public void NoAdAtTenRecordsOrFewer()
    {
        // Exactly ten records, so even three counter steps and a wait bring no ad.
        SavedRecords(OldRecords(10));
        Start();
        for (int i = 0; i < 3; i++) Scene.IncrementCounterAndShowAd();
        Run("wait 4");

        Assert.Null(buttonsHiddenDuringAd);
        Assert.DoesNotContain(Log, l => l.Contains("AdColony") || l.Contains("Ad Colony"));
    }

    [Fact]
    public void LastBuiltInLevelLogsTheRatingEventAndOpensTheList()
    {
        // With level One already saved, Two is the first unsolved level, so the game opens at
        // index 1, the last built-in level.
        SavedRecords("One#" + TutorialBoard);
        Start();
        Assert.Equal(1, Scene.ListBox.CurrentLevelIndex);

        SolveCurrentLevel();

        Assert.Equal(1, Log.Count(l => l.StartsWith("UniRate: event")));
        Assert.Equal("Done with the built-in levels? You can find more on Twitter.", Scene.Popup.Text);
        Assert.Equal(SceneManager.View.TwitterList, Scene.CurrentView);
        // The index stays at 1 because there is no later built-in level to move on to.
        Assert.Equal(1, Scene.ListBox.CurrentLevelIndex);
    }

    [Fact]
    public void OtherBuiltInLevelsLogNoRatingEvent()
    {
        Start();
        SolveCurrentLevel();

        Assert.Equal(1, Scene.ListBox.CurrentLevelIndex);
        Assert.DoesNotContain(Log, l => l.StartsWith("UniRate"));
    }
}
