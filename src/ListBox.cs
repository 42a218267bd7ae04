/*
 * Fills a scrolling grid with one ListItem per level of the shown tab (built-in levels, fetched
 * tweets or mentions) and loads the chosen level into the scene. The shown tab and the tab of the
 * current level are tracked separately, so the user can browse another tab while the playing level
 * keeps its selection. Loading runs as a coroutine. For a tweet or mention with no cached level
 * string, it downloads the image, decodes the level from it and caches the result. Save records
 * are matched by the keys that GetLevelSaveString builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ListBox : MonoBehaviour
{
    /// <summary>
    /// This entry is added at the end of the Twitter list. ItemClicked treats any index at or past
    /// the tweet count as this entry and fetches older tweets instead of loading a level.
    /// </summary>
    private const string LoadMoreText = "Load more levels...";

    public ListTab.TabType CurrentlyShownTab { get; set; }
    public ListTab.TabType CurrentLevelTab { get; private set; }
    public int CurrentLevelIndex { get; private set; }

    private float[] lastScrollPositionPerTab;
    private SceneManager scene;
    private List<ListItem> items;
    /// <summary>
    /// The current download is kept so that a new load can dispose of it before starting another.
    /// </summary>
    private WWW www;
    /// <summary>
    /// The running load is stopped when another starts, so only the latest request reaches
    /// TweenLevel.
    /// </summary>
    private Coroutine loading;

    public void Initialize(SceneManager scene)
    {
        this.scene = scene;
        items = new List<ListItem>();
        CurrentlyShownTab = ListTab.TabType.BuiltIn;

        SetItems(CurrentlyShownTab);
    }

    /// <summary>
    /// Returns false for the load-more entry, so ListItem.Pressed does not highlight it.
    /// </summary>
    public bool ItemClicked(int itemIndex)
    {
        if (CurrentlyShownTab == ListTab.TabType.Twitter &&
            itemIndex >= scene.TwitterClient.Tweets.Count)
        {
            scene.TwitterClient.FetchOldTweets();
            scene.Popup.Show("Loading more levels...", 3f);
            scene.AudioManager.Play(AudioManager.SoundType.ListItem);
            return false;
        }

        // All items are unselected first, so at most one stays highlighted.
        foreach (var item in items)
        {
            item.SetSelected(false);
        }

        items[itemIndex].SetSelected(true);
        // A click makes the shown tab the current level's tab, so later index changes and ticks
        // apply to this list.
        CurrentLevelTab = CurrentlyShownTab;
        CurrentLevelIndex = itemIndex;
        scene.AudioManager.Play(AudioManager.SoundType.ListItem);
        
        LoadCurrentLevel(false);
        return true;
    }

    public void Clear()
    {
        foreach (var item in items)
        {
            Destroy(item.gameObject);
        }

        items.Clear();
    }

    public void SetItems(ListTab.TabType tab)
    {
        // The items sit under the "Grid" child. Resetting its anchored position scrolls the list
        // back to the top.
        var grid = this.transform.FindChild("Grid");
        
        this.CurrentlyShownTab = tab;
        grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        Clear();
        List<string> itemsToAdd = new List<string>();

        switch (tab)
        {
            case ListTab.TabType.BuiltIn:
                foreach (var level in Serializer.Levels)
                    itemsToAdd.Add(level.Name);
                break;
            case ListTab.TabType.Twitter:
                foreach (var tweet in scene.TwitterClient.Tweets)
                    itemsToAdd.Add(tweet.LevelName);
                // The load-more entry appears only when there is more than one tweet, so a list of
                // 0 or 1 tweets has none.
                if(scene.TwitterClient.Tweets.Count > 1)
                    itemsToAdd.Add(LoadMoreText);
                break;
            case ListTab.TabType.Mentions:
                foreach (var mention in scene.TwitterClient.Mentions)
                    itemsToAdd.Add(mention.LevelName);
                break;
        }

        for (int i = 0; i < itemsToAdd.Count; i++)
        {
            var item = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/ListItem"))).GetComponent<ListItem>();
            // The item's name is its index, which ListItem.Pressed parses back to report the
            // click.
            item.gameObject.name = i.ToString();

            item.Initialize(scene, itemsToAdd[i]);
            item.transform.SetParent(grid);
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.transform.localRotation = Quaternion.identity;

            items.Add(item);

            // Levels with a save record get a tick. Unsolved featured tweets get a star instead.
            if (itemsToAdd[i] != LoadMoreText)
            {
                string saveString = GetLevelSaveString(tab, i); 
                if (scene.SaveManager.Records.Contains(saveString))
                    item.Tick();
                else if(tab == ListTab.TabType.Twitter && scene.TwitterClient.Tweets[i].Featured)
                    item.Star();
            }

            // The current level's item is highlighted again when the list being built is the tab
            // that level came from.
            if (CurrentlyShownTab == CurrentLevelTab &&
                CurrentLevelIndex < items.Count)
                items[CurrentLevelIndex].SetSelected(true);
        }
    }

    public void TickCurrentLevel()
    {
        if (CurrentlyShownTab != CurrentLevelTab)
            ActivateTab(CurrentLevelTab);

        items[CurrentLevelIndex].Tick();
    }

    /// <summary>
    /// The value is clamped to the source range of the level's tab. For example, with 10 built-in
    /// levels, 12 becomes 9 and -1 becomes 0. The selection moves only if the list holds an item at
    /// the clamped index.
    /// </summary>
    public void SetCurrentLevelIndex(int value)
    {
        if (CurrentlyShownTab != CurrentLevelTab)
            ActivateTab(CurrentLevelTab);

        switch (CurrentLevelTab)
        {
            case ListTab.TabType.BuiltIn:
                value = Mathf.Clamp(value, 0, Serializer.Levels.Length - 1);
                break;
            case ListTab.TabType.Twitter:
                value = Mathf.Clamp(value, 0, scene.TwitterClient.Tweets.Count - 1);
                break;
            default:
                value = Mathf.Clamp(value, 0, scene.TwitterClient.Mentions.Count - 1);
                break;
        }
            

        if (value < items.Count)
        {
            items[CurrentLevelIndex].SetSelected(false);
            CurrentLevelIndex = value;
            items[CurrentLevelIndex].SetSelected(true);
        }
    }

    private void ActivateTab(ListTab.TabType tab)
    {
        switch (tab)
        {
            case ListTab.TabType.BuiltIn:
                scene.ListTabs["BuiltIn"].Animator.SetTrigger("Pressed");
                break;
            case ListTab.TabType.Twitter:
                scene.ListTabs["Twitter"].Animator.SetTrigger("Pressed");
                break;
            default:
                scene.ListTabs["Mentions"].Animator.SetTrigger("Pressed");
                break;
        }
    }

    /// <summary>
    /// Cancels any running load and disposes of its download, so an earlier, slower request cannot
    /// finish after this one. The tab and index are passed by value, so later selection changes do
    /// not affect this load.
    /// </summary>
    public void LoadCurrentLevel(bool winAnim)
    {
        if (loading != null)
            StopCoroutine(loading);
        if(this.www != null) 
            this.www.Dispose();
        this.www = null;
        loading = StartCoroutine(LoadLevel(winAnim, CurrentLevelTab, CurrentLevelIndex));
    }

	/// <summary>
	/// Loads the level at the passed tab and index, which stay fixed while its image downloads.
	/// </summary>
	public IEnumerator LoadLevel(bool winAnim, ListTab.TabType tab, int levelIndex)
	{
		string levelName;
		string levelString;
		switch (tab)
		{
			case ListTab.TabType.BuiltIn:
				levelName = Serializer.Levels[levelIndex].Name;
				levelString = Serializer.Levels[levelIndex].String;
				break;
			default:
			    string url;
				if (tab == ListTab.TabType.Twitter)
				{
					levelName = scene.TwitterClient.Tweets[levelIndex].LevelName;
					levelString = scene.TwitterClient.Tweets[levelIndex].LevelString;
					url = scene.TwitterClient.Tweets[levelIndex].ImageUrl;
				}
				else
				{
					levelName = scene.TwitterClient.Mentions[levelIndex].LevelName;
					levelString = scene.TwitterClient.Mentions[levelIndex].LevelString;
					url = scene.TwitterClient.Mentions[levelIndex].ImageUrl;
				}

				// A cached string skips the download. Built-in levels always take their string
				// directly.
				if (string.IsNullOrEmpty(levelString))
				{
					scene.Popup.Show("Downloading level...", 3f);

				    this.www = new WWW(url + ":large");
				    // Yielding the WWW suspends the coroutine until the download completes or
				    // fails.
				    yield return this.www;

				    // On failure the decompressed TwitterClient.ErrorLevel is shown instead.
				    // Nothing is cached, so the next load of this level downloads again.
				    if (!string.IsNullOrEmpty(this.www.error))
				    {
						levelString = StringCompressor.Decompress(TwitterClient.ErrorLevel);
				    }
				    else
				    {
				        // The level string is decoded from the image pixels and stored on the
				        // tweet or mention, so later loads and save keys skip the download.
				        levelString = Steganography.Decode(this.www.texture);

				        if (tab == ListTab.TabType.Twitter)
				            scene.TwitterClient.Tweets[levelIndex].LevelString = levelString;
				        else
				            scene.TwitterClient.Mentions[levelIndex].LevelString = levelString;
				    }
				}

				break;
		}

		// Every tab reaches this point once the level string is known. The winAnim flag is passed
		// through unchanged.
		this.scene.Level.TweenLevel(levelString, levelName, winAnim);
	}

    /// <summary>
    /// Selects and loads the first built-in level with no save record. If every level is solved, it
    /// falls back to level 0.
    /// </summary>
    public void LoadFirstUnsolvedLevel()
    {
        for (int i = 0; i < Serializer.Levels.Length; i++)
        {
            var saveString = GetLevelSaveString(ListTab.TabType.BuiltIn, i);
            if (!scene.SaveManager.Records.Contains(saveString))
            {
                SetCurrentLevelIndex(i);
                LoadCurrentLevel(false);
                return;
            }
        }

        SetCurrentLevelIndex(0);
        LoadCurrentLevel(false);
    }

    public string GetCurrentLevelSaveString()
    {
        return GetLevelSaveString(CurrentLevelTab, CurrentLevelIndex);
    }

    /// <summary>
    /// Builds the key from the level name, "#", and then the level string for built-in levels or
    /// the image URL for tweets and mentions. For example, level "Alpha" with string "abc" gives
    /// "Alpha#abc". An unknown tab returns null.
    /// </summary>
    public string GetLevelSaveString(ListTab.TabType tab, int index)
    {
        switch (tab)
        {
            case ListTab.TabType.BuiltIn:
                return Serializer.Levels[index].Name + "#" + Serializer.Levels[index].String;
            case ListTab.TabType.Twitter:
                return (scene.TwitterClient.Tweets[index].LevelName + "#" + scene.TwitterClient.Tweets[index].ImageUrl);
            case ListTab.TabType.Mentions:
                return scene.TwitterClient.Mentions[index].LevelName + "#" + scene.TwitterClient.Mentions[index].ImageUrl;
            default:
                return null;
        }
    }

    /// <summary>
    /// Only the tick icons of the items currently built are removed. Saved records are left
    /// untouched.
    /// </summary>
    public void ClearTicks()
    {
        foreach (var item in items)
        {
            item.Untick();
        }
    }    
}
