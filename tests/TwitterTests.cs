/*
 * Drives the game through scripted commands (click, drag, tap, key, type, wait) to check sharing
 * an editor level to Twitter, listing shared levels in the Twitter and Mentions tabs, and
 * connecting from Settings. The constructor points the static TwitterAndroid settings at account
 * alice, friend bob, a store under Saves and the hashtag as app name, and Dispose clears them so
 * no test sees another's account. Most tests go through ShareLevel: start, sign in from Settings,
 * win an editor level with an unlocked tile, then name, tag and send it. Tests that need another
 * identity change Account and call Start again.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>Jobs 6-9: sharing a level from the editor, the Twitter and Mentions tabs, connecting in Settings.</summary>
public class TwitterTests : GameTest
{
    const string Grid = "click Container/Canvas/LeftPane/ListBox/Grid/";
    // The game's hashtag, which is also its official account and app name, and the link in each tweet.
    static readonly string Tag = Constant("HashTag"), Link = Constant("Link");

    static string Constant(string name)
    {
        // Reads a non-public static string from TwitterClient by reflection; if no such field
        // exists, GetField returns null and GetValue throws.
        return (string)typeof(TwitterClient).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    public TwitterTests()
    {
        TwitterAndroid.Account = "alice";
        TwitterAndroid.Friends = "bob";
        TwitterAndroid.Store = Path.Combine(Saves, "twitter");
        TwitterAndroid.AppName = Tag;
    }

    public override void Dispose()
    {
        // The chained assignment sets all four static settings to null before the base cleanup
        // runs.
        TwitterAndroid.Account = TwitterAndroid.Friends = TwitterAndroid.Store = TwitterAndroid.AppName = null;
        base.Dispose();
    }

    void ToggleTwitterInSettings()
    {
        Run("click Container/Canvas/SettingsButton", "wait 1", "click Container/Canvas/SettingsBox/TwitterButton", "wait 0.2");
    }

    /// <summary>In the editor: a start tile above a finish tile, the tile between them unlocked if asked; then plays it.</summary>
    void WinEditorLevel(bool unlockATile)
    {
        Run("click Container/Canvas/LeftPane/EditButton", "wait 1.5", "drag 4 13 5 8", "drag 2 11 5 4");
        // Without this unlock the win does not open the tweet box;
        // EditorWinWithNoUnlockedTileSaysSo relies on that.
        if (unlockATile) Run("tap 5 6", "key Tab");
        Run("click Container/Canvas/SimulateButton", "wait 3");
    }

    /// <summary>Signs in, makes a level in the editor and shares it named "my #first@level" with bob tagged.</summary>
    string ShareLevel()
    {
        Start();
        ToggleTwitterInSettings();
        Run("click Container/Canvas/SettingsButton", "wait 1");
        WinEditorLevel(true);
        // A win while Twitter is connected switches to the tweet box instead of staying in the
        // editor.
        Assert.Equal(SceneManager.View.TweetBox, Scene.CurrentView);
        // The '#' and '@' in this name are turned into spaces, which later tests read back as "my
        // first level"; Tags/Grid/0 tags the first friend, bob.
        Run("type Container/Canvas/TweetBox/LevelName/InputField my #first@level",
            "click Container/Canvas/TweetBox/Tags/Grid/0", "click Container/Canvas/TweetBox/SendTweetButton", "wait 2");
        return Board();
    }

    /// <summary>A level as the play view shows it: its movable (upper case) tiles wait in the panel.</summary>
    static string AsPlayed(string level)
    {
        // Each upper-case character becomes 'z' and all others stay, so "aBc" reads as "azc".
        return new string(level.Select(c => char.IsUpper(c) ? 'z' : c).ToArray());
    }

    void OpenTab(int tab)
    {
        Run("click Container/Canvas/LeftPane/LevelsButton", "wait 1", "click Container/Canvas/LeftPane/ListTabs/Tab" + tab, "wait 1");
    }

    [Fact]
    public void SharedLevelIsPostedWithTheBoardHiddenInItsImage()
    {
        string board = ShareLevel();

        // The board must hold an upper-case 'A', a movable tile.
        Assert.Contains('A', board);
        Assert.Equal(SceneManager.View.Edit, Scene.CurrentView);
        Assert.Equal("Level tweeted successfully", Scene.Popup.Text);
        // The shared image is saved as tweet.png under Saves; WWW loads it from disk so
        // Steganography.Decode can recover the board string.
        Texture2D image = new WWW("file://" + Path.Combine(Saves, "tweet.png")).texture;
        Assert.Equal(800, image.width);
        Assert.Equal(board, Steganography.Decode(image));
    }

    [Fact]
    public void TwitterTabListsTheSharedLevelAndLoadsItsBoard()
    {
        string board = ShareLevel();
        Run("click Container/Canvas/LeftPane/EditButton", "wait 1.5");
        OpenTab(1);

        Tweet tweet = Assert.Single(Scene.TwitterClient.Tweets);
        // The tweet is the cleaned name, " #" and the tag, " @bob ", then the link; the double
        // space comes from the replaced '#'.
        Assert.Equal("my  first level #" + Tag + " @bob " + Link, tweet.Text);
        Assert.Equal("alice", tweet.User.TwitterHandle);
        // The wait gives the tweet's image time to download before the board is read.
        Run(Grid + "0", "wait 3");
        Assert.Equal(board, tweet.LevelString);
        // The stored level keeps its upper-case tiles, while the loaded board shows them as 'z'.
        Assert.Equal(AsPlayed(board), Board());
        Assert.Equal("my  first level", Scene.LevelName.Text);
    }

    [Fact]
    public void TaggedFriendFindsTheLevelInMentions()
    {
        string board = ShareLevel();
        // Sharing was done as alice; restarting as bob makes the shared tweet a mention of the
        // current account.
        TwitterAndroid.Account = "bob";
        Start();
        OpenTab(2);                               // signs in
        // The first opening of this tab only signs in, so it is clicked again before Mentions is
        // read.
        Run("click Container/Canvas/LeftPane/ListTabs/Tab2", "wait 1");

        Tweet mention = Assert.Single(Scene.TwitterClient.Mentions);
        Assert.Equal("alice", mention.User.TwitterHandle);
        Run(Grid + "0", "wait 3");
        Assert.Equal(board, mention.LevelString);
        Assert.Equal(AsPlayed(board), Board());
    }

    [Fact]
    public void EmptyNameIsRefused()
    {
        Start();
        ToggleTwitterInSettings();
        Run("click Container/Canvas/SettingsButton", "wait 1");
        WinEditorLevel(true);
        // No name was typed, so sending is refused, the view stays on the tweet box and no image
        // is written.
        Run("click Container/Canvas/TweetBox/SendTweetButton", "wait 2");

        Assert.Equal(SceneManager.View.TweetBox, Scene.CurrentView);
        Assert.Equal("Please enter a level name", Scene.Popup.Text);
        Assert.False(File.Exists(Path.Combine(Saves, "tweet.png")));
    }

    [Fact]
    public void EditorWinWhileSignedOutStartsSignIn()
    {
        Start();
        // Twitter was never toggled on, so the win starts sign-in and the view stays in the
        // editor.
        WinEditorLevel(true);

        Assert.True(Scene.TwitterClient.IsLoggedIn);
        Assert.Equal(SceneManager.View.Edit, Scene.CurrentView);
        Assert.Equal("Twitter connected successfully", Scene.Popup.Text);
    }

    [Fact]
    public void EditorWinWithNoUnlockedTileSaysSo()
    {
        Start();
        ToggleTwitterInSettings();
        Run("click Container/Canvas/SettingsButton", "wait 1");
        // No tile was unlocked, so a popup appears instead of the tweet box.
        WinEditorLevel(false);

        Assert.Equal(SceneManager.View.Edit, Scene.CurrentView);
        Assert.Equal("Unlock at least one tile and then play to share your level", Scene.Popup.Text);
    }

    [Fact]
    public void SettingsConnectsAndDisconnects()
    {
        Start();
        ToggleTwitterInSettings();
        Assert.True(Scene.TwitterClient.IsLoggedIn);
        Assert.Equal("Twitter connected successfully", Scene.Popup.Text);
        // The button label flips between "Connect Twitter" and "Disconnect Twitter" with the
        // sign-in state.
        Assert.Equal("Disconnect Twitter", Scene.SettingsBox.gameObject.ComponentAt<UnityEngine.UI.Text>("TwitterButton/Text").text);

        Run("click Container/Canvas/SettingsBox/TwitterButton", "wait 0.2");
        Assert.False(Scene.TwitterClient.IsLoggedIn);
        Assert.Equal("Twitter disconnected successfully", Scene.Popup.Text);
        Assert.Equal("Connect Twitter", Scene.SettingsBox.gameObject.ComponentAt<UnityEngine.UI.Text>("TwitterButton/Text").text);
    }

    [Fact]
    public void SignInWithNoAccountFails()
    {
        TwitterAndroid.Account = "";
        Start();
        ToggleTwitterInSettings();

        Assert.False(Scene.TwitterClient.IsLoggedIn);
        Assert.Equal("Twitter login failed", Scene.Popup.Text);
    }

    [Fact]
    public void LevelNameKeepsTheTweetWithin140Characters()
    {
        Start();
        TwitterClient twitter = Scene.TwitterClient;

        Assert.True(twitter.SetLevelName("a#b@c"));
        // With no friend selected the tweet still has both separators, giving two spaces between
        // the tag and the link.
        Assert.Equal("a b c #" + Tag + "  " + Link, twitter.AssembleTweet());

        // 34 characters besides the name: a name of 106 fits, 107 does not and the old name stays.
        Assert.True(twitter.SetLevelName(new string('n', 106)));
        Assert.False(twitter.SetLevelName(new string('n', 107)));
        // The 107-character name was refused, so the 106-character name stays and the tweet is
        // exactly 106 + 34 = 140 characters.
        Assert.Equal(140, twitter.AssembleTweet().Length);

        // With the tweet already at 140 characters, adding "@bob" would exceed the limit, so the
        // friend is refused until the name is shortened.
        Assert.False(twitter.SelectFriend("@bob"));
        Assert.True(twitter.SetLevelName("short"));
        Assert.True(twitter.SelectFriend("@bob"));
        Assert.Equal("short #" + Tag + " @bob " + Link, twitter.AssembleTweet());
    }

    [Fact]
    public void FailedImageDownloadLoadsTheErrorLevel()
    {
        Start();
        OpenTab(0);
        // The tweet has no LevelString and its image URL names a file that does not exist, so
        // loading it must fail.
        Scene.TwitterClient.Tweets.Add(new Tweet { Text = "gone #" + Tag, LevelName = "gone",
            ImageUrl = "file://" + Path.Combine(Saves, "missing.png") });
        // SetItems rebuilds the Twitter list so the added tweet appears as grid item 0.
        Scene.ListBox.SetItems(ListTab.TabType.Twitter);
        Run(Grid + "0", "wait 3");

        Assert.Equal(AsPlayed(StringCompressor.Decompress(TwitterClient.ErrorLevel)), Board());
        // The failed download leaves LevelString unset, so the error level is never stored in the
        // tweet.
        Assert.Null(Scene.TwitterClient.Tweets[0].LevelString);

        // A level chosen while the first one downloads, in the same frame, replaces that download.
        Scene.TwitterClient.Tweets.Add(new Tweet { Text = "kept #" + Tag, LevelName = "kept", LevelString = new string('a', 100) });
        Scene.ListBox.SetItems(ListTab.TabType.Twitter);
        // Program.Command clicks without waiting, so item 1 is chosen in the same frame while item
        // 0 is still downloading.
        Program.Command(Grid + "0");
        Run(Grid + "1", "wait 3");

        // The kept level has no upper-case tiles, so AsPlayed would leave it unchanged and it is
        // compared directly.
        Assert.Equal(new string('a', 100), Board());
        // The abandoned download must not log an exception.
        Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void OfficialTimelineMarksASearchedLevelFeatured()
    {
        // The sharing account is the official account, so its tweet is marked Featured when it is
        // listed.
        TwitterAndroid.Account = Tag;
        ShareLevel();
        Run("click Container/Canvas/LeftPane/EditButton", "wait 1.5");
        OpenTab(1);

        Tweet tweet = Assert.Single(Scene.TwitterClient.Tweets);
        Assert.True(tweet.Featured);
    }

    [Fact]
    public void RefreshingTheTwitterTabListsNewerTimelineLevels()
    {
        // Posted from another app, so only the official timeline lists them.
        TwitterAndroid.Account = Tag;
        TwitterAndroid.AppName = "web";
        ShareLevel();
        Run("click Container/Canvas/LeftPane/EditButton", "wait 1.5");
        OpenTab(1);
        Assert.Single(Scene.TwitterClient.Tweets);

        // Already signed in, this reopens the editor, plays again without new drags, sends a
        // second level named "second" with no friend tagged, and goes back to the editor.
        Run("click Container/Canvas/LeftPane/LevelsButton", "wait 1", "click Container/Canvas/LeftPane/EditButton", "wait 1.5",
            "click Container/Canvas/SimulateButton", "wait 3", "type Container/Canvas/TweetBox/LevelName/InputField second",
            "click Container/Canvas/TweetBox/SendTweetButton", "wait 2", "click Container/Canvas/LeftPane/EditButton", "wait 1.5");
        OpenTab(1);

        // Reopening the Twitter tab adds the newer tweet to the one already listed.
        Assert.Equal(2, Scene.TwitterClient.Tweets.Count);
    }
}
