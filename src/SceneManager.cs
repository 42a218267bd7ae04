/*
 * Acts as the scene's central controller: it collects the level, panels, buttons and tabs by
 * hierarchy path, then passes itself to each one's Initialize so they can call back into it. It
 * switches between play, edit, list, tweet, settings and preview views by showing and hiding
 * buttons and firing scene animator triggers. It also drives the intro splash, which a tap can cut
 * short. It runs the tweet flow, which captures the screen, hides the level string in the image
 * and posts it. It counts finished levels to decide when a Unity Ads or AdColony ad is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Advertisements;

public class SceneManager : MonoBehaviour {
	
	/// <summary>
	/// CurrentView is changed only through SetView, ShowSettingsBox and HideSettingsBox.
	/// </summary>
	public enum View { Play, Edit, TwitterList, TweetBox, Settings, Preview };

	const string AdColonyZone = "YOUR_ADCOLONY_ZONE_ID";

	public MaterialStorage MaterialStorage;

	public View CurrentView { get; private set; }
	public Level Level { get; set; }
	public TilePanel TilePanel { get; set; }
	public ListBox ListBox { get; set; }
	public TweetBox TweetBox { get; set; }
	public AudioManager AudioManager { get; set; }
	public TwitterClient TwitterClient { get; set; }
	public SaveManager SaveManager { get; set; }
	public Popup Popup { get; set; }
	public Popup LevelName { get; set; }
	public SettingsBox SettingsBox { get; set; }
	public Dictionary<string, RoundButton> Buttons { get; set; }
	public Dictionary<string, ListTab> ListTabs { get; set; }
	public Animator SceneAnimator { get; set; }
	/// <summary>
	/// This is a one-shot flag that ListBoxShown reads and clears. When it is set, the current
	/// level is ticked once, after the list box has been shown.
	/// </summary>
	public bool TickCurrentLevelAfterListBoxShown;
	public ColliderPlane ColliderPlane { get; set; }
	public Outline Outline { get; set; }
	public GameObject ElvetecSplash { get; set; }
	public GameObject GameSplash { get; set; }
	public GameObject TutorialArrow { get; set; }
	public string SavedEditorLevel { get; set; }

	/// <summary>
	/// Counts down finished levels until the next ad. Start sets it to
	/// Config.NumberOfLevelsBetweenAds when either ad source is enabled.
	/// </summary>
	private int AdCountdown;
	
	/// <summary>
	/// Awake only gathers references; the Initialize calls wait for Start. Unity runs every Awake
	/// before any Start, so each component can rely on this controller's references being filled. A
	/// missing path makes GameObject.Find return null, and the following GetComponent then throws.
	/// </summary>
	private void Awake()
	{
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		MaterialStorage = new MaterialStorage();

		Level = GameObject.Find("Container/Level").GetComponent<Level>();
		TilePanel = GameObject.Find("Container/Level/TilePanel").GetComponent<TilePanel>();
		ListBox = GameObject.Find("Container/Canvas/LeftPane/ListBox").GetComponent<ListBox>();
		TweetBox = GameObject.Find("Container/Canvas/TweetBox").GetComponent<TweetBox>();
		TwitterClient = GameObject.Find("TwitterClient").GetComponent<TwitterClient>();
		Popup = GameObject.Find("Container/Canvas/Popup").GetComponent<Popup>();
		LevelName = GameObject.Find("Container/Canvas/RightPane/LevelName").GetComponent<Popup>();
		SettingsBox = GameObject.Find("Container/Canvas/SettingsBox").GetComponent<SettingsBox>();
		SceneAnimator = GameObject.Find("Container").GetComponent<Animator>();
		AudioManager = GameObject.Find("AudioManager").GetComponent<AudioManager>();
		ColliderPlane = GameObject.Find("ColliderPlane").GetComponent<ColliderPlane>();
		Outline = GameObject.Find("Container/Level/Outline").GetComponent<Outline>();
		TutorialArrow = GameObject.Find("Container/Level/TutorialArrow");

		// Both splash images are switched on but their objects are deactivated. Update and
		// IntroDone treat a non-null splash reference as "intro still pending".
		GameSplash = GameObject.Find("Container/Canvas/Splash/Partition1");
		GameSplash.GetComponent<Image>().enabled = true;
		GameSplash.SetActive(false);
		ElvetecSplash = GameObject.Find("Container/Canvas/Splash/ELVETEC");
		ElvetecSplash.GetComponent<Image>().enabled = true;
		ElvetecSplash.SetActive(false);
		
		Buttons = new Dictionary<string, RoundButton>() {
			{ "Simulate", GameObject.Find("Container/Canvas/SimulateButton").GetComponent<RoundButton>() },
			{ "Edit", GameObject.Find("Container/Canvas/LeftPane/EditButton").GetComponent<RoundButton>() },
			{ "Levels", GameObject.Find("Container/Canvas/LeftPane/LevelsButton").GetComponent<RoundButton>() },
			{ "SendTweet", GameObject.Find("Container/Canvas/TweetBox/SendTweetButton").GetComponent<RoundButton>() },
			{ "TweetBoxBack", GameObject.Find("Container/Canvas/TweetBox/TweetBoxBackButton").GetComponent<RoundButton>() },
			{ "ToggleLock", GameObject.Find("Container/Canvas/ToggleLockButton").GetComponent<RoundButton>() },
			{ "Settings", GameObject.Find("Container/Canvas/SettingsButton").GetComponent<RoundButton>() },
			{ "Clear", GameObject.Find("Container/Canvas/ClearButton").GetComponent<RoundButton>() },
			{ "ClearEditor", GameObject.Find("Container/Canvas/ClearEditorButton").GetComponent<RoundButton>() },
			{ "Preview", GameObject.Find("Container/Canvas/PreviewButton").GetComponent<RoundButton>() }
		};

		ListTabs = new Dictionary<string, ListTab>() {
			{ "BuiltIn", GameObject.Find("Container/Canvas/LeftPane/ListTabs/Tab0").GetComponent<ListTab>() },
			{ "Twitter", GameObject.Find("Container/Canvas/LeftPane/ListTabs/Tab1").GetComponent<ListTab>() },
			{ "Mentions", GameObject.Find("Container/Canvas/LeftPane/ListTabs/Tab2").GetComponent<ListTab>() }
		};

		SaveManager = new SaveManager(this);
	}
	
	private void Start()
	{
		if (Config.Ads == Config.AdSource.Unity || Config.Ads == Config.AdSource.All)
		{
			Advertisement.allowPrecache = true;
			Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
			AdCountdown = Config.NumberOfLevelsBetweenAds;
		}
		if (Config.Ads == Config.AdSource.AdColony || Config.Ads == Config.AdSource.All)
		{
			AdColony.OnVideoFinished = AdColonyAdFinished;
			AdCountdown = Config.NumberOfLevelsBetweenAds;
			AdColony.Configure(
				"version:1.0,store:google", 
				"YOUR_ADCOLONY_APP_ID", 
				new string[] { AdColonyZone }
			);
		}

		// The stored levels are read from file before any component's Initialize runs.
		Serializer.ReadAllLevelsFromFile();

		MaterialStorage.Initialize(this);
		AudioManager.Initialize(this);
		TwitterClient.Initialize(this);
		TilePanel.Initialize(this);
		ListBox.Initialize(this);
		Level.Initialize(this);
		TweetBox.Initialize(this);
		Popup.Initialize(this);
		LevelName.Initialize(this);
		SettingsBox.Initialize(this);
		ColliderPlane.Initialize(this);
		Outline.Initialize(this);
		// The startVisible values give the initial Play layout. SendTweet, TweetBoxBack,
		// ToggleLock, ClearEditor and Preview stay hidden until a view shows them.
		Buttons["Simulate"].Initialize(this, startVisible: true);
		Buttons["Edit"].Initialize(this, startVisible: true);
		Buttons["Levels"].Initialize(this, startVisible: true);
		Buttons["SendTweet"].Initialize(this, startVisible: false);
		Buttons["TweetBoxBack"].Initialize(this, startVisible: false);
		Buttons["ToggleLock"].Initialize(this, startVisible: false);
		Buttons["Settings"].Initialize(this, startVisible: true);
		Buttons["Clear"].Initialize(this, startVisible: true);
		Buttons["ClearEditor"].Initialize(this, startVisible: false);
		Buttons["Preview"].Initialize(this, startVisible: false);

		// Seeds the level string that ToggleEditView hands to Level.TweenLevel when the editor is
		// opened before any editor level has been saved.
		SavedEditorLevel = new string('a', 100);

		foreach (KeyValuePair<string, ListTab> pair in ListTabs)
		{
			pair.Value.Initialize(this);
		}
		// Start with BuiltIn page
		ListTabs["BuiltIn"].Animator.SetTrigger("Pressed");

		TweetBox.gameObject.SetActive(false);

		if (Config.SmallScreen)
		{
			Camera.main.transform.localPosition += new Vector3(0, 0.46f, 0);
		}

		// Wider screens, with an aspect ratio above 1.51, get a different tutorial arrow position,
		// rotation and scale.
		if (Config.AspectRatio > 1.51f)
		{
			TutorialArrow.transform.localPosition = new Vector3(-0.09f, 10.09f, -10.14f);
			TutorialArrow.transform.localRotation = Quaternion.Euler(35.0563f, 45, 1.723608f);
			TutorialArrow.transform.localScale = new Vector3(0.4738936f, 0.4738936f, 0.4738936f);
		}

		// Without the intro, the level load and the mentions fetch run here at once. With the
		// intro, IntroDone does this work instead.
		if (Config.EnableIntro == false)
		{
			GameSplash.GetComponent<Image>().enabled = false;
			ElvetecSplash.GetComponent<Image>().enabled = false;
			ListBox.LoadFirstUnsolvedLevel();
			TwitterClient.FetchUserName(TwitterClient.Op.FetchMentions);
			SceneAnimator.SetBool("Splash", false);
		}
		else
		{
			AudioManager.Play(AudioManager.SoundType.Intro);
		}
	}
	
	/// <summary>
	/// Called when the intro ends, or from Update when the player taps. Nulling both splash
	/// references afterwards stops Update from calling it again. The null checks cover a second
	/// call after that point.
	/// </summary>
	public void IntroDone()
	{
		if (Config.EnableIntro)
		{
			ListBox.LoadFirstUnsolvedLevel();
			TwitterClient.FetchUserName(TwitterClient.Op.FetchMentions);
		}

		if (GameSplash != null)
		{
			GameSplash.GetComponent<Image>().enabled = false;	
		}
		if (ElvetecSplash != null)
		{
			ElvetecSplash.GetComponent<Image>().enabled = false;
		}
		
		GameSplash = null;
		ElvetecSplash = null;
	}

	/// <summary>
	/// Simulation is stopped before any view change. Leaving Edit serializes the level into
	/// SavedEditorLevel first and then reloads the list's level. Because of this, re-entering Edit
	/// with LoadEmptyLevelInEditMode restores the edited level instead of losing it.
	/// </summary>
	public void ToggleEditView()
	{
		Buttons["Simulate"].GetComponent<SimulateButton>().StopSimulation();

		if (CurrentView == View.Edit) // Edit to Play, anything to Edit
		{
			SetView(View.Play);

			SavedEditorLevel = Serializer.GetStringFromLevel(Level.gameObject);
			ListBox.LoadCurrentLevel(winAnim: false);
		}
		else
		{
			SetView(View.Edit);

			// Friends are fetched only once per session while the list is empty and the user is
			// logged in.
			if (TwitterClient.Friends.Count == 0 && TwitterClient.IsLoggedIn)
			{
				TwitterClient.FetchFriends();
			}

			if (Config.LoadEmptyLevelInEditMode)
			{
				Level.TweenLevel(SavedEditorLevel, string.Empty, winAnim: false);
			}
			else
			{
				ListBox.LoadCurrentLevel(winAnim: false);
			}

			if (Outline.TutorialMode)
			{
				Outline.DisableTutorialMode();
			}
		}
	}
	
	/// <summary>
	/// Flips between TwitterList and Play. The animator trigger is the same in both directions, so
	/// the view and the animation stay in step only if every toggle goes through here.
	/// </summary>
	public void ToggleListView()
	{
		SceneAnimator.SetTrigger("ToggleListView");
		SetView(CurrentView == View.TwitterList ? View.Play : View.TwitterList);

		Buttons["Simulate"].GetComponent<SimulateButton>().StopSimulation();
	}
	
	/// <summary>
	/// Returns from the tweet box to Edit. SetView(Edit) then re-shows the editor buttons and the
	/// tile panel.
	/// </summary>
	public void HideTweetBox()
	{
		Buttons["Simulate"].Show();
		Buttons["Edit"].Show();
		Buttons["Levels"].Show();
		Buttons["SendTweet"].Hide();
		Buttons["TweetBoxBack"].Hide();
		SceneAnimator.SetTrigger("HideTweetBox");
		SetView(View.Edit);
	}

	public void ShowSettingsBox()
	{
		// The show and hide methods both fire the same ToggleSettingsBox trigger. The Visible
		// guard keeps a repeated call from toggling the animation back out of step.
		if (SettingsBox.Visible) { return; }

		Level.StopSimulation(false);
		// The pending Pressed trigger is cleared and the button is forced into its Disabled1
		// state. This stops a queued press from replaying when the box closes.
		Buttons["Simulate"].GetComponent<Animator>().ResetTrigger("Pressed");
		Buttons["Simulate"].GetComponent<Animator>().Play("Disabled1");

		CurrentView = View.Settings;
		SettingsBox.Visible = true;

		Buttons["Simulate"].Hide();
		Buttons["Levels"].Hide();
		Buttons["Edit"].Hide();
		Buttons["Clear"].Hide();
		SettingsBox.RefreshConnectTwitterButton();

		SceneAnimator.SetTrigger("ToggleSettingsBox");
	}

	/// <summary>
	/// Always returns to Play, whatever view was active before the settings box opened.
	/// </summary>
	public void HideSettingsBox()
	{
		if (SettingsBox.Visible == false) { return; }

		CurrentView = View.Play;
		SettingsBox.Visible = false;

		Buttons["Simulate"].Show();
		Buttons["Levels"].Show();
		Buttons["Edit"].Show();
		Buttons["Clear"].Show();

		SceneAnimator.SetTrigger("ToggleSettingsBox");
	}
	
	/// <summary>
	/// Each case only touches the buttons it lists; every other button keeps its previous state.
	/// For example, TwitterList leaves Levels as it was, and the Settings case changes nothing
	/// because ShowSettingsBox and HideSettingsBox handle their own buttons.
	/// </summary>
	public void SetView(View view)
	{
		CurrentView = view;
		switch (CurrentView)
		{
			case View.Play:
				Buttons["Levels"].Show();
				Buttons["Edit"].Show();
				Buttons["Simulate"].Show();
				Buttons["Settings"].Show();
				Buttons["ToggleLock"].Hide();
				Buttons["Clear"].Show();
				Buttons["ClearEditor"].Hide();
				Buttons["Preview"].Hide();
				break;
			case View.Edit:
				Buttons["ToggleLock"].Show();
				Buttons["Levels"].Hide();
				Buttons["Edit"].Show();
				Buttons["Simulate"].Show();
				Buttons["Settings"].Hide();
				Buttons["Clear"].Hide();
				Buttons["ClearEditor"].Show();
				Buttons["Preview"].Show();
				TilePanel.Show();
				break;
			case View.TwitterList:
				Buttons["Edit"].Hide();
				Buttons["Simulate"].Hide();
				Buttons["Settings"].Hide();
				Buttons["Clear"].Hide();
				break;
			case View.TweetBox:
				Buttons["Simulate"].Hide();
				Buttons["Edit"].Hide();
				Buttons["Levels"].Hide();
				Buttons["ToggleLock"].Hide();
				Buttons["ClearEditor"].Hide();
				Buttons["SendTweet"].Show();
				Buttons["TweetBoxBack"].Show();
				// The tweet box is reset and activated before its show trigger fires.
				// DisableTweetBox deactivates it again.
				TweetBox.Reset();
				TweetBox.gameObject.SetActive(true);
				SceneAnimator.SetTrigger("ShowTweetBox");
				TweetBox.CaretBug();
				TilePanel.Hide();
				break;
			case View.Settings:
				break;
			case View.Preview:
				Buttons["Edit"].Hide();
				Buttons["ToggleLock"].Hide();
				Buttons["Simulate"].Hide();
				Buttons["ClearEditor"].Hide();
				break;
		}
	}

	public void DisableTweetBox()
	{
		TweetBox.gameObject.SetActive(false);
	}

	public void ListBoxShown()
	{
		if (TickCurrentLevelAfterListBoxShown)
		{
			TickCurrentLevelAfterListBoxShown = false;
			ListBox.TickCurrentLevel();
		}
	}

	void Update()
	{
		// Once IntroDone has nulled both splashes, this returns at once on every frame.
		if (GameSplash == null && ElvetecSplash == null) { return; }
		if (Input.GetMouseButton(0) || Input.touchCount > 0)
		{
			// A press or touch during the intro jumps the animator to Initial and finishes the
			// intro early.
			SceneAnimator.Play("Initial");
			IntroDone();
		}
	}

	public void SetButtonActivation(bool enable)
	{
		foreach (KeyValuePair<string, RoundButton> pair in Buttons)
		{
			// Inactive buttons are skipped and keep their previous Enabled value.
			if (pair.Value.gameObject.activeInHierarchy == false) { continue; }
			var animator = pair.Value.GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetBool("Enabled", enable);
			}
		}
	}

	public void PlayIntroWind()
	{
		AudioManager.Play(AudioManager.SoundType.IntroWind);
	}

	public void PlayIntroPing()
	{
		AudioManager.Play(AudioManager.SoundType.IntroPing);
	}

	public void SetFocusToLevelText()
	{
		TweetBox.SetFocusToLevelText();
	}

	public void StartTweetProcess()
	{
		// An empty level name shows a two-second popup instead of starting the tweet.
		if (string.IsNullOrEmpty(TwitterClient.InputFieldLevelName))
		{
			Popup.Show("Please enter a level name", 2);
		}
		else
		{
			StartCoroutine("TweetProcess");
		}
	}

	/// <summary>
	/// The tweet box is hidden and the level is re-tweened from its own serialized string. The
	/// 1.5-second wait lets those animations play out. WaitForEndOfFrame is needed so that
	/// ReadPixels reads a fully rendered frame.
	/// </summary>
	public IEnumerator TweetProcess()
	{
		Buttons["SendTweet"].Hide();
		Buttons["TweetBoxBack"].Hide();
		SceneAnimator.SetTrigger("HideTweetBox");
		string levelString = Serializer.GetStringFromLevel(Level.gameObject);
		Level.TweenLevel(levelString, string.Empty, winAnim: false);
		yield return new WaitForSeconds(1.5f);
		yield return new WaitForEndOfFrame();
		byte[] bytes = null;
		var path = Application.persistentDataPath + "/tweet.png";
		var width = Screen.width;
		var height = Screen.height;

		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		// Scales the capture to 800 pixels wide, with the height taken from the aspect ratio. For
		// example, a ratio of 1.6 gives 800 × 500, and 16:9 gives 800 × 450.
		TextureScale.Bilinear(tex, 800, Mathf.RoundToInt(800 / Config.AspectRatio));
		// Encode returns the texture that holds the hidden level string, so tex is reassigned.
		// Apply must follow so the pixel changes are committed before EncodeToPNG.
		tex = Steganography.Encode(tex, levelString);
		tex.Apply();

		bytes = tex.EncodeToPNG();
		// Any previous capture is deleted before the new bytes are written to the same persistent
		// path.
		if (File.Exists(path)) { File.Delete(path); }
		File.WriteAllBytes(path, bytes);
		// The texture is destroyed explicitly because Unity does not free it by garbage
		// collection. The PNG bytes are kept for the tweet.
		Destroy(tex);

		TwitterClient.TweetLevel(bytes);
		
		SetView(View.Edit);
		Level.TweenLevel(levelString, string.Empty, winAnim: false);
		Buttons["Simulate"].Show();
		Buttons["Edit"].Show();
	}

	/// <summary>
	/// Ads are counted only after more than 10 saved records exist. For example, with
	/// NumberOfLevelsBetweenAds = 3, the countdown goes 3→2→1→0. The third call resets it to 3 and
	/// starts ShowAd.
	/// </summary>
	public void IncrementCounterAndShowAd()
	{
		if (SaveManager.Records.Count <= 10)
		{
			return;
		}

		AdCountdown--;
		
		if (AdCountdown > 0)
		{
			return;
		}
		
		AdCountdown = Config.NumberOfLevelsBetweenAds;
		StartCoroutine("ShowAd");
	}

	public IEnumerator ShowAd()
	{
		// The delay is 2.4 seconds plus the win animation's initial delay, so the ad opens after
		// that time has passed.
		yield return new WaitForSeconds(2.4f + Config.WinAnimationInitialDelay);
		if (Config.Ads == Config.AdSource.Unity || Config.Ads == Config.AdSource.All)
		{
			// When a Unity ad is ready, the main buttons are hidden for its duration. The result
			// callback shows them again whatever the ad result was. The AdColony path below hides
			// no buttons, and with All both sources may show.
			if (Advertisement.isReady(null))
			{
				Buttons["Settings"].Hide();
				Buttons["Levels"].Hide();
				Buttons["Edit"].Hide();
				Buttons["Simulate"].Hide();
				Buttons["Clear"].Hide();

				var options = new ShowOptions();
				options.pause = true;
				options.resultCallback = (result) => {
					Buttons["Settings"].Show();
					Buttons["Levels"].Show();
					Buttons["Edit"].Show();
					Buttons["Simulate"].Show();
					Buttons["Clear"].Show();
				};
				Advertisement.Show(null, options);
			}
		}
		if (Config.Ads == Config.AdSource.AdColony || Config.Ads == Config.AdSource.All)
		{
			if (AdColony.IsVideoAvailable(AdColonyZone))
			{
				AdColony.ShowVideoAd(AdColonyZone);
			}
		}
	}

	/// <summary>
	/// Registered as AdColony.OnVideoFinished in Start; it only writes a log line.
	/// </summary>
	private void AdColonyAdFinished(bool AdWasShown)
	{
		Debug.Log("Ad Colony Ad Finished");
	}
}
