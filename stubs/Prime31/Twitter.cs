// Stand-in for the Prime31 Twitter plugin (TwitterAndroid, TwitterManager, MonoBehaviourGUI), written for this
// project's scripts; not the plugin's code, and no real Twitter: a small local replacement of the service.
//
// Settings (each static property wins over its environment variable when set):
//   TwitterAndroid.Account  / TWITTER_ACCOUNT  the account that showLoginDialog signs in (handle without '@');
//                                              none set: the login fails (loginFailedEvent).
//   TwitterAndroid.Friends  / TWITTER_FRIENDS  the signed-in account's friends, comma-separated handles.
//   TwitterAndroid.Store    / TWITTER_STORE    folder of the posted statuses (one JSON file each, "<id>.json")
//                                              and their images ("<id>.png:large"); default
//                                              Application.persistentDataPath + "/twitter". Shared by every run,
//                                              so a later run as another account sees what was posted.
//   TwitterAndroid.AppName  / TWITTER_APP      the app's name, recorded as the "source" of each status posted;
//                                              a "source:x" search term matches statuses whose source is x
//                                              (ignoring case) or that were posted with no app name set.
// postStatusUpdate stores a status; performRequest answers 1.1/search/tweets.json, 1.1/statuses/user_timeline.json,
// 1.1/account/verify_credentials.json and 1.1/friends/list.json from the stored statuses, in the shapes the
// plugin's JSON gives (Dictionary<string, object>, List<object>, long numbers, bool). Every answer or failure is
// raised through TwitterManager's events on a later frame, as the plugin does.
// Stand-in-only: TwitterAndroid.Reset() signs out, drops pending answers and the events' handlers (for tests).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Prime31
{
	/// <summary>The plugin's MonoBehaviour base with GUI helpers; the project uses none of them.</summary>
	public class MonoBehaviourGUI : MonoBehaviour
	{
	}

	public static class TwitterManager
	{
		public static event Action<string> loginSucceededEvent;
		public static event Action<string> loginFailedEvent;
		public static event Action<object> requestDidFinishEvent;
		public static event Action<string> requestDidFailEvent;

		internal static void LoginSucceeded(string user) { TwitterLater.Add(() => loginSucceededEvent?.Invoke(user)); }
		internal static void LoginFailed(string error) { TwitterLater.Add(() => loginFailedEvent?.Invoke(error)); }
		internal static void RequestDidFinish(object result) { TwitterLater.Add(() => requestDidFinishEvent?.Invoke(result)); }
		internal static void RequestDidFail(string error) { TwitterLater.Add(() => requestDidFailEvent?.Invoke(error)); }

		internal static void ClearHandlers()
		{
			loginSucceededEvent = null;
			loginFailedEvent = null;
			requestDidFinishEvent = null;
			requestDidFailEvent = null;
		}
	}

	/// <summary>Hidden object that raises the queued plugin events in its Update, always on a later frame.</summary>
	internal class TwitterLater : MonoBehaviour
	{
		private static TwitterLater instance;
		private static readonly List<(float time, Action action)> pending = new List<(float, Action)>();

		public static void Add(Action action)
		{
			// After an engine reset the old hidden object is gone with its scene.
			if (instance == null)
				Restart();
			pending.Add((Time.realtimeSinceStartup, action));
		}

		public static void Restart()
		{
			pending.Clear();
			instance = new GameObject("Prime31Twitter").AddComponent<TwitterLater>();
		}

		public static void Clear()
		{
			pending.Clear();
			instance = null;
		}

		void Update()
		{
			float now = Time.realtimeSinceStartup;
			// Only what was queued before this frame began; handlers may queue more.
			var due = pending.Where(p => p.time < now).ToList();
			pending.RemoveAll(p => p.time < now);
			foreach (var p in due)
				p.action();
		}
	}

	public static class TwitterAndroid
	{
		private static string account, friends, store, appName;
		private static string signedIn;

		public static string Account { get => account ?? Environment.GetEnvironmentVariable("TWITTER_ACCOUNT"); set => account = value; }
		public static string Friends { get => friends ?? Environment.GetEnvironmentVariable("TWITTER_FRIENDS"); set => friends = value; }
		public static string AppName { get => appName ?? Environment.GetEnvironmentVariable("TWITTER_APP"); set => appName = value; }
		public static string Store
		{
			get => store ?? Environment.GetEnvironmentVariable("TWITTER_STORE") ?? Path.Combine(Application.persistentDataPath, "twitter");
			set => store = value;
		}

		/// <summary>Stand-in-only: signs out, drops pending answers and every event handler.</summary>
		public static void Reset()
		{
			signedIn = null;
			TwitterLater.Clear();
			TwitterManager.ClearHandlers();
		}

		public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme)
		{
		}

		public static bool isLoggedIn() { return signedIn != null; }

		public static void showLoginDialog(bool useExternalBrowserForAuth = false)
		{
			var handle = (Account ?? "").Trim().TrimStart('@');
			if (handle.Length == 0)
			{
				TwitterManager.LoginFailed("No account to sign in");
				return;
			}
			signedIn = handle;
			TwitterManager.LoginSucceeded(handle);
		}

		public static void logout() { signedIn = null; }

		public static void postStatusUpdate(string status, byte[] imageBytes)
		{
			if (!isLoggedIn()) { TwitterManager.RequestDidFail("Not logged in"); return; }
			if (string.IsNullOrEmpty(status) || status.Length > 140) { TwitterManager.RequestDidFail("Status is over 140 characters or empty"); return; }
			try
			{
				Directory.CreateDirectory(Store);
				long id = LoadStatuses().Select(s => s.Id).DefaultIfEmpty(0).Max() + 1;
				var posted = new StoredStatus {
					Id = id, Text = status, ScreenName = signedIn, Source = AppName ?? "",
					CreatedAt = DateTime.UtcNow.ToString("ddd MMM dd HH:mm:ss +0000 yyyy", System.Globalization.CultureInfo.InvariantCulture) };
				if (imageBytes != null)
				{
					// The project asks for media_url + ":large", so that is the file's name.
					File.WriteAllBytes(Path.Combine(Store, id + ".png:large"), imageBytes);
					posted.MediaUrl = "file://" + Path.GetFullPath(Path.Combine(Store, id + ".png"));
				}
				File.WriteAllText(Path.Combine(Store, id + ".json"), JsonSerializer.Serialize(posted));
				TwitterManager.RequestDidFinish(ToDict(posted));
			}
			catch (Exception e)
			{
				TwitterManager.RequestDidFail(e.Message);
			}
		}

		public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
		{
			if (!isLoggedIn()) { TwitterManager.RequestDidFail("Not logged in"); return; }
			parameters = parameters ?? new Dictionary<string, string>();
			try
			{
				object result;
				switch (path)
				{
					case "1.1/search/tweets.json":
						result = Search(Get(parameters, "q") ?? "", Count(parameters, 15, 100));
						break;
					case "1.1/statuses/user_timeline.json":
						result = Timeline(Get(parameters, "screen_name") ?? signedIn, Get(parameters, "max_id"), Count(parameters, 20, 200));
						break;
					case "1.1/account/verify_credentials.json":
						result = UserDict(signedIn);
						break;
					case "1.1/friends/list.json":
						result = FriendsList();
						break;
					default:
						TwitterManager.RequestDidFail("Unsupported request: " + methodType + " " + path);
						return;
				}
				TwitterManager.RequestDidFinish(result);
			}
			catch (Exception e)
			{
				TwitterManager.RequestDidFail(e.Message);
			}
		}

		// ---- the service ----

		private class StoredStatus
		{
			public long Id { get; set; }
			public string Text { get; set; }
			public string ScreenName { get; set; }
			public string Source { get; set; }
			public string CreatedAt { get; set; }
			public string MediaUrl { get; set; }
		}

		private static string Get(Dictionary<string, string> p, string key)
		{
			return p.TryGetValue(key, out var v) ? v : null;
		}

		private static int Count(Dictionary<string, string> p, int byDefault, int max)
		{
			return int.TryParse(Get(p, "count"), out var n) && n > 0 ? Math.Min(n, max) : byDefault;
		}

		/// <summary>Every stored status, newest first.</summary>
		private static List<StoredStatus> LoadStatuses()
		{
			if (!Directory.Exists(Store))
				return new List<StoredStatus>();
			return Directory.GetFiles(Store, "*.json")
				.Select(f => JsonSerializer.Deserialize<StoredStatus>(File.ReadAllText(f)))
				.OrderByDescending(s => s.Id).ToList();
		}

		/// <summary>Words, #hashtags and @mentions of a text, lower case.</summary>
		private static HashSet<string> Tokens(string text)
		{
			return new HashSet<string>(Regex.Matches(text.ToLowerInvariant(), @"[#@]?\w+").Select(m => m.Value));
		}

		/// <summary>One term of a query: "source:app", "#tag", "@user" or a word; "-term" negates.</summary>
		private static bool Matches(StoredStatus s, string term)
		{
			if (term.StartsWith("-") && term.Length > 1)
				return !Matches(s, term.Substring(1));
			if (term.StartsWith("source:", StringComparison.OrdinalIgnoreCase))
				return string.IsNullOrEmpty(s.Source) || string.Equals(s.Source, term.Substring(7), StringComparison.OrdinalIgnoreCase);
			return Tokens(s.Text).Contains(term.ToLowerInvariant());
		}

		private static Dictionary<string, object> Search(string query, int count)
		{
			var terms = query.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			var statuses = LoadStatuses().Where(s => terms.All(t => Matches(s, t))).Take(count)
				.Select(s => (object)ToDict(s)).ToList();
			return new Dictionary<string, object> {
				{ "statuses", statuses },
				{ "search_metadata", new Dictionary<string, object> { { "query", query }, { "count", (long)count } } },
			};
		}

		private static List<object> Timeline(string screenName, string maxId, int count)
		{
			long max = long.TryParse(maxId, out var m) ? m : long.MaxValue;
			return LoadStatuses()
				.Where(s => string.Equals(s.ScreenName, screenName, StringComparison.OrdinalIgnoreCase) && s.Id <= max)
				.Take(count).Select(s => (object)ToDict(s)).ToList();
		}

		private static Dictionary<string, object> FriendsList()
		{
			var users = (Friends ?? "").Split(',').Select(h => h.Trim().TrimStart('@')).Where(h => h.Length > 0)
				.Select(h => (object)UserDict(h)).ToList();
			return new Dictionary<string, object> {
				{ "users", users },
				{ "next_cursor", 0L }, { "next_cursor_str", "0" },
				{ "previous_cursor", 0L }, { "previous_cursor_str", "0" },
			};
		}

		/// <summary>An account as the service shows it; only handles are known, so the name is the handle.</summary>
		private static Dictionary<string, object> UserDict(string handle)
		{
			return new Dictionary<string, object> {
				{ "name", handle },
				{ "screen_name", handle },
				{ "profile_image_url", "" },
			};
		}

		private static Dictionary<string, object> ToDict(StoredStatus s)
		{
			var entities = new Dictionary<string, object>();
			if (s.MediaUrl != null)
				entities["media"] = new List<object> {
					new Dictionary<string, object> { { "id", s.Id }, { "id_str", s.Id.ToString() }, { "type", "photo" }, { "media_url", s.MediaUrl } } };
			return new Dictionary<string, object> {
				{ "id", s.Id },
				{ "id_str", s.Id.ToString() },
				{ "text", s.Text },
				{ "created_at", s.CreatedAt },
				{ "source", s.Source },
				{ "retweet_count", 0L },
				{ "retweeted", false },
				{ "user", UserDict(s.ScreenName) },
				{ "entities", entities },
			};
		}
	}
}
