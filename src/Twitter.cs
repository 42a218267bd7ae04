/*
 * Connects the game to Twitter through an Android plugin: it signs in, downloads tweets carrying
 * the game's hashtag as shareable levels, lists mentions and friends, and posts a level with a
 * screenshot. Each request method records its kind in lastOp and then calls the plugin. The
 * plugin's single finished and failed events come back to OpDone and OpFailed, which pick the
 * handler from lastOp, so each request must finish before the next one starts. Fetching levels is
 * a chain: the hashtag search replaces Tweets, then the timeline of the account named like the
 * hashtag is appended before the list reaches the UI. Initialize must run before any other call
 * because it creates the lists and subscribes to the plugin's events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

/// <summary>
/// A tweet reduced to what the level lists need. ProcessTweetsOrMentions cuts LevelName from Text,
/// and ImageUrl holds the first attached media image.
/// </summary>
public class Tweet
{
	public string Text;
	public int RetweetCount;
	public bool IsARetweet;
	/// <summary>
	/// Tweet ID as text. The last kept timeline ID is reused as max_id to page further back.
	/// </summary>
	public string Id;

	public TwitterUser User;
	public string ImageUrl;
	public string LevelName;
	/// <summary>
	/// In this class it is set only on the error placeholder entries, from the decompressed
	/// ErrorLevel.
	/// </summary>
	public string LevelString;

	/// <summary>
	/// True for tweets from the hashtag-named account's timeline, and for search results that a
	/// timeline tweet duplicates.
	/// </summary>
	public bool Featured;
}

/// <summary>
/// A Twitter account as the game shows it: display name, handle and profile image.
/// </summary>
public class TwitterUser
{
	public string Name;
	public string TwitterHandle;
	public string ProfileImageUrl;
}

public class TwitterClient : MonoBehaviourGUI
{
    /// <summary>
    /// Kind of the request in flight. OpDone and OpFailed choose the handler from it.
    /// </summary>
    public enum Op
    {
        None = 0,
        FetchTweets,
        FetchMentions,
        FetchFriends,
        TweetLevel,
        FetchOldTweets,
        FetchUserName
    }

	/// <summary>
	/// Compressed level string that is decompressed for the placeholder entry shown when a fetch
	/// fails.
	/// </summary>
	public const string ErrorLevel = "a33ia12ca9ea5[Ia3!a32";

	private const string ApiKey = "YOUR_TWITTER_API_KEY";
	private const string ApiSecret = "YOUR_TWITTER_API_SECRET";
	private const string HashTag = "socioball";
	private const string Link = "socioball.example/get";

	/// <summary>
	/// Search results followed by the appended timeline tweets. A failed fetch replaces them with a
	/// single placeholder.
	/// </summary>
	public List<Tweet> Tweets;
	public List<Tweet> Mentions;
	public List<TwitterUser> Friends;

	/// <summary>
	/// Signed-in user's screen name, cached after the first verify_credentials call. Mentions and
	/// friends requests need it.
	/// </summary>
	private string UserName;
	public string InputFieldLevelName;
	
	private SceneManager scene;
	private Op lastOp;
	/// <summary>
	/// Operation to run once the screen name arrives. Only FetchUserName sets it, and it is cleared
	/// before that operation runs.
	/// </summary>
	private Op nextOp;

	private List<string> selectedFriends;
	/// <summary>
	/// Selected friends joined by spaces and inserted into the assembled tweet. It is null until a
	/// friend is selected or the selection is cleared, and string.Format prints null as empty.
	/// </summary>
	private string tagString;

	/// <summary>
	/// ID of the last timeline tweet appended. A fresh search resets it, so timeline paging
	/// restarts from the newest tweet.
	/// </summary>
	private string lastOldTweetId;

	/// <summary>
	/// False until the Twitter tab has been filled once while shown. After that, each refill
	/// scrolls the list.
	/// </summary>
	private bool autoScrollDown;

	public bool IsLoggedIn
	{
		get
		{
			return TwitterAndroid.isLoggedIn();
		}
	}

	/// <summary>
	/// Creates the lists, sets the plugin's keys and subscribes the login and request events that
	/// drive every handler below.
	/// </summary>
	public void Initialize(SceneManager scene)
	{
		this.scene = scene;

		Tweets = new List<Tweet>();
		Mentions = new List<Tweet>();
		Friends = new List<TwitterUser>();
		selectedFriends = new List<string>();

		lastOp = Op.None;
		nextOp = Op.None;

		TwitterAndroid.init(ApiKey, ApiSecret, "twitterplugin");
		TwitterManager.requestDidFinishEvent += OpDone;
		TwitterManager.requestDidFailEvent += OpFailed;
		TwitterManager.loginSucceededEvent += LogInDone;
		TwitterManager.loginFailedEvent += LogInFailed;
	}

	/// <summary>
	/// Opens the plugin's login dialog. The outcome arrives through LogInDone or LogInFailed.
	/// </summary>
	public void LogIn()
	{
		if(IsLoggedIn)
			return;
		
		TwitterAndroid.showLoginDialog(false);
	}

	public void LogOut()
	{
		if(!IsLoggedIn)
			return;

		TwitterAndroid.logout();
	}

	private void LogInHandler(bool Success)
	{
		if(Success)
			LogInDone(" ");
		else
			LogInFailed(" ");
	}

	/// <summary>
	/// The string argument is ignored. Refreshes the settings button so it reflects the new login
	/// state.
	/// </summary>
	public void LogInDone(string s)
	{
		scene.SettingsBox.RefreshConnectTwitterButton();
		scene.Popup.Show(Config.MessageLoginDone, 2f);
	}

	public void LogInFailed(string s)
	{
		scene.Popup.Show(Config.MessageLoginFailed, 2f);
	}

	public void FetchTweets()
	{
		if(!IsLoggedIn)
		{
			print("Not logged in. Can't fetch tweets");
			return;
		}
	
		// Searches 20 tweets with the hashtag. A source: filter restricts them to the app of the
		// same name, and -RT excludes retweets.
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "q", "#" + HashTag + " source:" + HashTag + " -RT" },
			{ "count", "20" },
			{ "include_entities", "true" },
		};
		// Set before the request so the completion event is routed to FetchTweetsDone.
		lastOp = Op.FetchTweets;
		TwitterAndroid.performRequest("GET", "1.1/search/tweets.json", parameters);
	}

	private void FetchTweetsHandler(object o, string error)
	{
		if(error != null && error != "Unknown Error")
			FetchTweetsFailed(error);
		else
			FetchTweetsDone(o);
	}	

	/// <summary>
	/// Rebuilds Tweets from the statuses array of the search response. Any missing key or wrong
	/// type throws and ends in FetchTweetsFailed, which drops everything parsed so far.
	/// </summary>
	private void FetchTweetsDone(object o)
	{
		try
		{
			Tweets.Clear();
			// Clearing the paging ID makes the following timeline request start at the newest
			// tweet.
			lastOldTweetId = null;

            var dict = (Dictionary<string, object>)o;
            var tweetsList = (List<object>)dict["statuses"];

			foreach(var item in tweetsList)
			{
                var tweetDict = (Dictionary<string, object>)item;

				Tweet Tweet = new Tweet() {
                    Text = tweetDict["text"].ToString(),
                    RetweetCount = int.Parse(tweetDict["retweet_count"].ToString()),
                    IsARetweet = tweetDict["retweeted"].ToString().ToLower() == "true",
					Id = tweetDict["id"].ToString()
                };

                var userDict = (Dictionary<string, object>)tweetDict["user"];

                Tweet.User = new TwitterUser() {
					Name = userDict["name"].ToString(),
					TwitterHandle = userDict["screen_name"].ToString(),
					ProfileImageUrl = userDict["profile_image_url"].ToString()
				};

				// Only the first media entry is used, and tweets without an image are not added.
				if(tweetDict.ContainsKey("entities"))
				{
                    var entitiesDict = (Dictionary<string, object>)tweetDict["entities"];

                    if(entitiesDict.ContainsKey("media"))
					{
                        var mediaList = (List<object>)entitiesDict["media"];

                        if(mediaList.Count > 0)
                        {
                            var mediaDict = (Dictionary<string, object>)mediaList[0];
                            Tweet.ImageUrl = mediaDict["media_url"].ToString();
                        }
					}
				}

				if(!string.IsNullOrEmpty(Tweet.ImageUrl))
					Tweets.Add(Tweet);
			}

			// Chains the timeline request. Tweets reaches the UI only when that request completes,
			// through FetchOldTweetsDone or FetchOldTweetsFailed.
			FetchOldTweets();
		}
		catch (Exception e)
		{
			FetchTweetsFailed(e.Message);
		}
	}

	/// <summary>
	/// Shows the error text for 5 seconds and replaces Tweets with one placeholder whose
	/// LevelString is the decompressed ErrorLevel, so the list still has an entry.
	/// </summary>
	private void FetchTweetsFailed(string s)
	{
		scene.Popup.Show(s, 5f);
		Tweets.Clear();

		Tweet Tweet = new Tweet() {
			Text = string.Format("{0} #{1}", "Couldn't fetch levels", HashTag),
			LevelString = StringCompressor.Decompress(ErrorLevel) };

		Tweets.Add(Tweet);

		ProcessTweetsOrMentions(Tweets);
	}

	/// <summary>
	/// Sets each LevelName to the text before the first '#' or '@', trimmed: "window #tag x" gives
	/// "window". It then marks the matching tab loaded and refills the list box only if that tab is
	/// on screen. The two lists are told apart by reference, so any other list only gets its level
	/// names.
	/// </summary>
	private void ProcessTweetsOrMentions(List<Tweet> list)
	{
		foreach(var Tweet in list)
			Tweet.LevelName = Tweet.Text.Split('#', '@')[0].Trim();
		
		if(list == Tweets)
		{
			scene.ListTabs["Twitter"].Loaded();
			if(scene.ListBox.CurrentlyShownTab == ListTab.TabType.Twitter)
			{
				scene.ListBox.SetItems(ListTab.TabType.Twitter);

				// The first fill while the tab is shown keeps its scroll position. Later fills set
				// a large vertical velocity on the list's ScrollRect, found by its path in the
				// scene hierarchy.
				if(autoScrollDown)
				{
					GameObject.Find("Container/Canvas/LeftPane/ListBox").GetComponent<ScrollRect>().velocity = new Vector2(0, 10000f);
				}
				else
				{
					autoScrollDown = true;
				}
			}	
		}
		else if(list == Mentions)
		{
			scene.ListTabs["Mentions"].Loaded();
			if(scene.ListBox.CurrentlyShownTab == ListTab.TabType.Mentions)
				scene.ListBox.SetItems(ListTab.TabType.Mentions);
		}
	}

	/// <summary>
	/// Requests up to 99 tweets from the timeline of the account whose screen name equals the
	/// hashtag, with replies excluded and retweets included.
	/// </summary>
	public void FetchOldTweets()
	{
		if(!IsLoggedIn)
			return;

		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "screen_name", HashTag },
			{ "exclude_replies", "true" },
			{ "include_rts", "true" },
			{ "count", "99" },
		};

		// Pages back from the last tweet appended by the previous call. Anything returned again is
		// caught by the duplicate check in FetchOldTweetsDone.
		if(!string.IsNullOrEmpty(lastOldTweetId))
			parameters.Add("max_id", lastOldTweetId);
		
		lastOp = Op.FetchOldTweets;
		TwitterAndroid.performRequest("GET", "1.1/statuses/user_timeline.json", parameters);
	}

	private void FetchOldTweetsHandler(object o, string error)
	{
		if(error != null)
			FetchOldTweetsFailed(error);
		else
			FetchOldTweetsDone(o);
	}

	/// <summary>
	/// Appends timeline tweets to the search results. This response is a bare array, unlike the
	/// statuses object that search returns.
	/// </summary>
	private void FetchOldTweetsDone(object o)
	{
		try
		{
			var OldTweets = new List<Tweet>();
            var tweetsList = (List<object>) o;

			foreach(var item in tweetsList)
			{
                var tweetDict = (Dictionary<string, object>)item;
				
				Tweet Tweet = new Tweet() {
					Text = tweetDict["text"].ToString(),
					Id = tweetDict["id"].ToString(),
					Featured = true };

				// Only tweets containing the hashtag are kept.
				if(!Tweet.Text.Contains("#" + HashTag))
					continue;

				//Retweet. Remove the first part
				if(Tweet.Text.StartsWith("RT @"))
                {
					// Cuts everything up to the first colon plus the space after it. In "RT @ab:
					// hi #tag" the colon is at index 6, so 8 characters go and "hi #tag" is left.
					Tweet.Text = Tweet.Text.Remove(0, Tweet.Text.IndexOf(':') + 2);
                }

				if(tweetDict.ContainsKey("entities"))
				{
                    var entitiesDict = (Dictionary<string, object>)tweetDict["entities"];
					if(entitiesDict.ContainsKey("media"))
					{
                        var mediaList = (List<object>)entitiesDict["media"];
                        if(mediaList.Count > 0)
						{
                            var mediaDict = (Dictionary<string, object>)mediaList[0];
                            Tweet.ImageUrl = mediaDict["media_url"].ToString();
						}
					}
				}

                // A timeline tweet whose text and image URL equal an entry already in Tweets is
                // not added; the existing entry is marked Featured instead.
                bool Exists = false;

				foreach(var t in Tweets)
				{
					if(t.Text == Tweet.Text && t.ImageUrl == Tweet.ImageUrl)
					{
						Exists = true;
						t.Featured = true;
						break;
					}
				}

				if(!Exists && !string.IsNullOrEmpty(Tweet.ImageUrl))
					OldTweets.Add(Tweet);
			}
			
			Tweets.AddRange(OldTweets);

			// The last appended tweet becomes max_id for the next page. When none were appended,
			// the ID stays as it was.
			if(OldTweets.Count > 0)
				lastOldTweetId = OldTweets[OldTweets.Count - 1].Id;

		}
		catch (Exception e)
		{
			FetchTweetsFailed(e.Message);
		}

		// Runs after the catch as well, so the list is handed to the UI on both paths.
		ProcessTweetsOrMentions(Tweets);
	}

	/// <summary>
	/// Same placeholder as FetchTweetsFailed but without the popup. The search results fetched just
	/// before are discarded as well.
	/// </summary>
	private void FetchOldTweetsFailed(string s)
	{
		Tweets.Clear();

		Tweet Tweet = new Tweet {
			Text = string.Format("{0} #{1}", "Couldn't fetch levels", HashTag),
			LevelString = StringCompressor.Decompress(ErrorLevel) };

		Tweets.Add(Tweet);

		ProcessTweetsOrMentions(Tweets);
	}

	/// <summary>
	/// Asks verify_credentials for the signed-in account and stores next, so FetchUserNameDone can
	/// resume the request that needed the name.
	/// </summary>
	public void FetchUserName(Op next)
	{
		if(!IsLoggedIn)
		{
			print("Not logged in. Can't fetch user name");
			return;
		}

		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "include_entities", "false" },
			{ "skip_status", "true" },
		};
		lastOp = Op.FetchUserName;
		nextOp = next;
		TwitterAndroid.performRequest("GET", "1.1/account/verify_credentials.json", parameters);
	}

	/// <summary>
	/// Caches screen_name, then resumes the pending op. nextOp is reset before the call, and
	/// because UserName is now set, the resumed method goes straight to its request.
	/// </summary>
	public void FetchUserNameDone(object o)
	{
		var Dict = (Dictionary<string, object>)o;
        UserName = (string)Dict["screen_name"];

		if(nextOp == Op.FetchMentions)
		{
			nextOp = Op.None;
			FetchMentions();
		}
		else if(nextOp == Op.FetchFriends)
		{
			nextOp = Op.None;
			FetchFriends();
		}
	}

	public void FetchMentions()
	{
		if(!IsLoggedIn)
		{
			print("Not logged in. Can't fetch tweets");
			return;
		}

		// Needs the screen name first. FetchUserName(Op.FetchMentions) fetches it and then calls
		// this method again.
		if(string.IsNullOrEmpty(UserName))
		{
			FetchUserName(Op.FetchMentions);
			return;
		}

		// Searches up to 99 tweets that name the user and carry the hashtag, with the same source:
		// filter and retweet exclusion as FetchTweets.
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "q", "@" + UserName + " #" + HashTag + " source:" + HashTag + " -RT" },
			{ "count", "99" },
		};
		lastOp = Op.FetchMentions;
		TwitterAndroid.performRequest("GET", "1.1/search/tweets.json", parameters);
	}

	/// <summary>
	/// Rebuilds Mentions from the search statuses with the same parsing and image filter as
	/// FetchTweetsDone. An empty result becomes a single "No mentions" entry with no image, and
	/// NoMentions keeps that entry from making the tab bob.
	/// </summary>
	private void FetchMentionsDone(object o)
	{
		bool NoMentions = false;

		try
		{
			Mentions.Clear();
			
			var dict = (Dictionary<string, object>)o;
            var mentionsList = (List<object>)dict["statuses"];
			
			if(mentionsList.Count == 0)
			{
				NoMentions = true;
				Tweet Mention = new Tweet() {
					Text = string.Format("{0} #{1} {2}", "No mentions", HashTag, ErrorLevel) };
				Mentions.Add(Mention);
            }

			foreach(var item in mentionsList)
			{
				var mentionDict = (Dictionary<string, object>)item;

				Tweet Mention = new Tweet() {
                    Text = mentionDict["text"].ToString(),
					RetweetCount = int.Parse(mentionDict["retweet_count"].ToString()),
					IsARetweet = mentionDict["retweeted"].ToString().ToLower() == "true",
					Id = mentionDict["id"].ToString() };
				
                var userDict = (Dictionary<string, object>)mentionDict["user"];
				
				Mention.User = new TwitterUser() {
                    Name = userDict["name"].ToString(),
                    TwitterHandle = userDict["screen_name"].ToString(),
                    ProfileImageUrl = userDict["profile_image_url"].ToString()
                };
				
				if(mentionDict.ContainsKey("entities"))
				{
                    var entitiesDict = (Dictionary<string, object>)mentionDict["entities"];
					
					if(entitiesDict.ContainsKey("media"))
					{
                        var mediaList = (List<object>)entitiesDict["media"];

                        if(mediaList.Count > 0)
                        {
                            var mediaDict = (Dictionary<string, object>)mediaList[0];
                            Mention.ImageUrl = mediaDict["media_url"].ToString();
                        }
					}
				}
				
				if(!string.IsNullOrEmpty(Mention.ImageUrl))
					Mentions.Add(Mention);
			}

			ProcessTweetsOrMentions(Mentions);
		}
		catch (Exception e)
		{
			// The placeholder from FetchMentionsFailed replaces whatever was parsed before the
			// exception.
			FetchMentionsFailed(e.Message);
		}

		// The tab bobs only when it is not on screen and at least one mention is not reported as
		// saved by SaveManager, checked by level name and image URL.
		if(scene.ListBox.CurrentlyShownTab != ListTab.TabType.Mentions && !NoMentions)
		{
			foreach(var Mention in Mentions)
			{
				if(!scene.SaveManager.LevelIsSaved(Mention.LevelName, Mention.ImageUrl))
				{
					scene.ListTabs["Mentions"].StartBobbing();
					break;
				}
			}
		}
	}

	private void FetchMentionsFailed(string s)
	{
		Mentions.Clear();

		Tweet Tweet = new Tweet() {
			Text = string.Format("{0} #{1}", "Couldn't fetch mentions", HashTag),
			LevelString = StringCompressor.Decompress(ErrorLevel) };

		Mentions.Add(Tweet);
	
		ProcessTweetsOrMentions(Mentions);
	}

	/// <summary>
	/// Requests the first page (cursor -1) of up to 200 accounts the user follows. When the screen
	/// name is not cached, it is fetched first.
	/// </summary>
	public void FetchFriends()
	{
		if(!TwitterAndroid.isLoggedIn())
		{
			return;
		}

		if(string.IsNullOrEmpty(UserName))
		{
			FetchUserName(Op.FetchFriends);
			return;
		}

		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "screen_name", UserName },
			{ "cursor", "-1" },
			{ "count", "200" },
			{ "skip_status", "true" },
			{ "include_user_entities", "false" }
		};
		lastOp = Op.FetchFriends;
		TwitterAndroid.performRequest("GET", "1.1/friends/list.json", parameters);
	}

	/// <summary>
	/// An empty users array returns at once, leaving the previous Friends in place and skipping
	/// ShowTags. Otherwise the list is rebuilt, an entry for the hashtag-named account is added,
	/// and all entries are sorted by display name before the tag picker is shown.
	/// </summary>
	private void FetchFriendsDone(object o)
	{
		var dict = (Dictionary<string, object>)o;
        var friendsList = (List<object>)dict["users"];

		if(friendsList.Count == 0)
			return;
		
		Friends.Clear();
		foreach(var item in friendsList)
		{
            var friendDict = (Dictionary<string, object>)item;
			var friend = new TwitterUser {
                Name = (string)friendDict["name"],
                TwitterHandle = (string)friendDict["screen_name"],
                ProfileImageUrl = (string)friendDict["profile_image_url"]
            };

			Friends.Add(friend);
		}

		// This entry has no profile image URL.
		Friends.Add(new TwitterUser {
			Name = "Socioball",
			TwitterHandle = HashTag });
				
		Friends.Sort((TwitterUser a, TwitterUser b) => {
			return a.Name.CompareTo(b.Name);
		});
				
		scene.TweetBox.ShowTags();
	}

	private void FetchFriendsFailed(string s)
	{
		print("Couldn't retrieve friends " + s);
	}

	/// <summary>
	/// Turns '#' and '@' into spaces so the name cannot be cut short when ProcessTweetsOrMentions
	/// splits on them. If the assembled tweet would pass 140 characters, the previous name is
	/// restored and false is returned.
	/// </summary>
	public bool SetLevelName(string newName)
	{
		string previousName = InputFieldLevelName;
		InputFieldLevelName = newName;
		
		InputFieldLevelName = InputFieldLevelName.Replace("#", " ");
		InputFieldLevelName = InputFieldLevelName.Replace("@", " ");

		if(AssembleTweet().Length <= 140)
			return true;
		else
		{
			InputFieldLevelName = previousName;
			return false;
		}
	}

	public bool SelectFriend(string friend)
	{
		// Accepts the friend only if the tweet, the handle and one separating space fit in 140
		// characters, so a 120-character tweet allows a handle of up to 19. Duplicates are not
		// checked.
		if((AssembleTweet().Length + friend.Length + 1) <= 140)
		{
			selectedFriends.Add(friend);
			tagString = ConcatList(selectedFriends);
			// Room left for the level name is 140 minus the tweet without the name. A 10-character
			// name in a 90-character tweet gives 60, capped by the default limit.
			scene.TweetBox.SetLevelNameCharLimit(Mathf.Min(TweetBox.DefaultLevelNameCharLimit, (140 + InputFieldLevelName.Length) - AssembleTweet().Length));
			return true;
		}

		return false;
	}

	/// <summary>
	/// Removes one occurrence, then recomputes the tag string and the name limit the same way as
	/// SelectFriend.
	/// </summary>
	public void DeselectFriend(string friend)
	{
		if(selectedFriends.Contains(friend))
		{
			selectedFriends.Remove(friend);
			tagString = ConcatList(selectedFriends);
			scene.TweetBox.SetLevelNameCharLimit(Mathf.Min(TweetBox.DefaultLevelNameCharLimit, (140 + InputFieldLevelName.Length) - AssembleTweet().Length));
		}
	}

	/// <summary>
	/// Leaves tagString empty. The level name limit is not recomputed here.
	/// </summary>
	public void ClearSelectedFriends()
	{
		selectedFriends.Clear();
		tagString = ConcatList(selectedFriends);
	}

	/// <summary>
	/// Joins with single spaces and no trailing one: ["a", "b"] gives "a b", and an empty list
	/// gives an empty string.
	/// </summary>
	private string ConcatList(List<string> list)
	{
		var Concatenated = string.Empty;

		for(var i = 0; i < list.Count; i++)
			Concatenated += list[i] + (i == list.Count - 1 ? string.Empty : " ");

		return Concatenated;
	}

	/// <summary>
	/// Posts the assembled text with the image bytes read from tweet.png in persistentDataPath.
	/// File.ReadAllBytes throws if that file is absent, before anything is posted.
	/// </summary>
	public void TweetLevel(byte[] bytes)
	{
		if(!IsLoggedIn)
		{
			print("Not logged in. Can't tweet level.");
			return;
		}

		lastOp = Op.TweetLevel;
		var message = AssembleTweet();
		var imageBytes = File.ReadAllBytes(Application.persistentDataPath + "/tweet.png");
		TwitterAndroid.postStatusUpdate(message, imageBytes);

		scene.Popup.Show(Config.MessageTweeting);
	}

	private void TweetLevelHandler(object o, string error)
	{
		if(error != null)
			TweetFailed(error);
		else
			TweetDone(o);
	}

	/// <summary>
	/// Resets the tweet box after a successful post. TweetFailed leaves the box unchanged.
	/// </summary>
	private void TweetDone(object o)
	{
		scene.Popup.Show(Config.MessageTweetDone, 2f);

		scene.TweetBox.Reset();
	}

	private void TweetFailed(string s)
	{
		scene.Popup.Show(Config.MessageTweetFailed, 2f);
	}

	/// <summary>
	/// Joins level name, hashtag, selected friends and link with single spaces. With no friends
	/// selected, two spaces stand before the link. SetLevelName and SelectFriend measure this
	/// string against 140.
	/// </summary>
	public string AssembleTweet()
	{
		return string.Format("{0} #{1} {2} {3}", InputFieldLevelName, HashTag, tagString, Link);
	}

	/// <summary>
	/// Fills Tweets with ten fixed entries after a three-second delay, without any network request.
	/// </summary>
	private void DummyTweets()
	{
		StartCoroutine(SimulateInternetLagForTweets(3f));
	}
	
	private IEnumerator SimulateInternetLagForTweets(float waitSeconds)
	{
		yield return new WaitForSeconds(waitSeconds);
		
		// These entries have no ImageUrl and go straight to ProcessTweetsOrMentions, without the
		// image filter used for real results.
		Tweets.Clear();

		var tweetsList = new List<Tweet>();
		tweetsList.Add(new Tweet {  Id = "1", User = new TwitterUser { Name = "@Dummy1" }, Text = "push my buttons #" + HashTag + " a14!a19Ja29Ia9{a25" });
		tweetsList.Add(new Tweet {  Id = "2", User = new TwitterUser { Name = "@Dummy2" }, Text = "around the world #" + HashTag + " Ka8Da80!a2zG]a3K" });
		tweetsList.Add(new Tweet {  Id = "3", User = new TwitterUser { Name = "@Dummy3" }, Text = "linearity #" + HashTag + " a12ca3Da4}acaDa5Ika2ka6Na10E!a18EaFa5Ea4Fa13" });
		tweetsList.Add(new Tweet {  Id = "4", User = new TwitterUser { Name = "@Dummy4" }, Text = "window #" + HashTag + " a14CDa8EaKa28Ba9ha4K[a2g!ga8ga14" });
		tweetsList.Add(new Tweet {  Id = "5", User = new TwitterUser { Name = "@Dummy5" }, Text = "don't forget what you know #" + HashTag + " a34!Da8A2a8Cfa18{a25" });
		tweetsList.Add(new Tweet {  Id = "6", User = new TwitterUser { Name = "@Dummy6" }, Text = "twitter dummy #" + HashTag + " a14!a19Ja29Ia9{a25" });
		tweetsList.Add(new Tweet {  Id = "7", User = new TwitterUser { Name = "@Dummy7" }, Text = "twitter dummy once more #" + HashTag + " Ka8Da80!a2zG]a3K" });
		tweetsList.Add(new Tweet {  Id = "8", User = new TwitterUser { Name = "@Dummy8" }, Text = "um... twitter dummy? #" + HashTag + " a2Ka9Aa9|a9ha9Ka9Ga19ma9{a17" });
		tweetsList.Add(new Tweet {  Id = "9", User = new TwitterUser { Name = "@Dummy9" }, Text = "yeah, twitter dummy #" + HashTag + " a14CDa8EaKa28Ba9ha4K[a2g!ga8ga14" });
		tweetsList.Add(new Tweet { Id = "10",  User = new TwitterUser { Name = "@Dummy10" }, Text = "twitter, dummy #" + HashTag + " a34!Da8A2a8Cfa18{a25" });

		Tweets.AddRange(tweetsList);

		ProcessTweetsOrMentions(Tweets);
	}

	private void DummyFriends()
	{
		StartCoroutine(SimulateInternetLagForFriends(0.3f));
	}

	private IEnumerator SimulateInternetLagForFriends(float waitSeconds)
	{
		yield return new WaitForSeconds(waitSeconds);

		Friends.Clear();
		
		for(int i = 0; i < 100; i++)
		{
			// The int overload of Random.Range excludes 90, so the letters run from A to Y, and
			// among 100 entries names repeat.
			char rand = (char) UnityEngine.Random.Range(65, 90);
			var user = new TwitterUser() { Name = "Dummy " + rand, TwitterHandle = rand + "_dummy" };

			Friends.Add(user);
		}
		
		Friends.Sort((TwitterUser a, TwitterUser b) => {
			return a.Name.CompareTo(b.Name);
		});
		
		scene.TweetBox.ShowTags();
	}

    #region events

    /// <summary>
    /// Routes the plugin's success event by lastOp, and None is ignored. lastOp is not reset here.
    /// </summary>
    private void OpDone(object o)
    {
        switch(lastOp)
        {
            case Op.FetchTweets:
                FetchTweetsDone(o);
                break;
            case Op.FetchOldTweets:
                FetchOldTweetsDone(o);
                break;
            case Op.FetchMentions:
                FetchMentionsDone(o);
                break;
            case Op.FetchFriends:
                FetchFriendsDone(o);
                break;
            case Op.TweetLevel:
                TweetDone(o);
                break;
            case Op.FetchUserName:
                FetchUserNameDone(o);
                break;
        }
    }

    /// <summary>
    /// Routes a failure by lastOp. Ops without a case, including None, do nothing.
    /// </summary>
    private void OpFailed(string s)
    {
        switch(lastOp)
        {
            case Op.FetchTweets:
                FetchTweetsFailed(s);
                break;
            case Op.FetchOldTweets:
                FetchOldTweetsFailed(s);
                break;
            case Op.FetchMentions:
                FetchMentionsFailed(s);
                break;
            case Op.FetchFriends:
                FetchFriendsFailed(s);
                break;
            case Op.TweetLevel:
                TweetFailed(s);
                break;
        }
    }

    #endregion
}
