/*
 * The tweet-composing panel. While the TweetBox view is active, Update copies the typed level name
 * into the Twitter client every frame and shows the assembled tweet's length. ShowTags rebuilds a
 * grid of TwitterTag items, one per friend the client holds, which the user toggles. Initialize
 * must run first, since the other methods use the scene, name field and tag list it sets.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TweetBox : MonoBehaviour
{
    /// <summary>
    /// Applied to the name field at startup; SetLevelNameCharLimit can change it later.
    /// </summary>
    public const int DefaultLevelNameCharLimit = 20;

    private SceneManager scene;
    private Text counter;
    private InputField nameBox;
    private List<TwitterTag> tags;

	public void Initialize(SceneManager scene)
    {
		this.scene = scene;
        this.gameObject.ComponentAt<Image>("LevelName").color = Config.GetColor(Config.Colors.Dark1);
        this.gameObject.ComponentAt<Text>("Counter/Nume").color = Config.GetColor(Config.Colors.Light1);
        this.gameObject.ComponentAt<Text>("Counter/Deno").color = Config.GetColor(Config.Colors.Light1);
        this.gameObject.ComponentAt<Image>("Counter/Bar").color = Config.GetColor(Config.Colors.Light1);
        // The tag background is Base with its alpha lowered by 0.2, so an alpha of 1 becomes 0.8.
        this.gameObject.ComponentAt<Image>("Tags").color = Config.GetColor(Config.Colors.Base) - new Color(0, 0, 0, 0.2f);

        counter = this.gameObject.ComponentAt<Text>("Counter/Nume");

        nameBox = this.gameObject.ComponentAt<InputField>("LevelName/InputField");
        nameBox.transform.FindChild("Placeholder").GetComponent<Text>().color = Config.GetColor(Config.Colors.Light2);
        nameBox.keyboardType = TouchScreenKeyboardType.ASCIICapable;
	    SetLevelNameCharLimit(DefaultLevelNameCharLimit);

        tags = new List<TwitterTag>();
	}

    void Update()
    {
        // The null check covers frames that run before Initialize.
        if (scene == null || scene.CurrentView != SceneManager.View.TweetBox) return;

        scene.TwitterClient.SetLevelName(nameBox.text);
        // The counter shows the length of the whole assembled tweet, not just the name.
        counter.text = scene.TwitterClient.AssembleTweet().Length.ToString();
    }

    public void Reset()
    {
        nameBox.text = string.Empty;
        scene.TwitterClient.SetLevelName(nameBox.text);
    }

    public void ShowTags() 
    {
        // With no friends, the old tags stay and nothing is rebuilt.
        if (scene.TwitterClient.Friends.Count == 0)
            return;

        ClearTags();

        var grid = transform.ChildAt("Tags/Grid");

        for (int i = 0; i < scene.TwitterClient.Friends.Count; i++) 
        {
            var tag = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/TwitterTag"))).GetComponent<TwitterTag>();
            // Each tag is named by its index in the friend list.
            tag.gameObject.name = i.ToString();

			tag.Initialize(scene, scene.TwitterClient.Friends[i].TwitterHandle, scene.TwitterClient.Friends[i].Name);
            tag.transform.SetParent(grid);
            tag.transform.localPosition = Vector3.zero;
            tag.transform.localScale = Vector3.one;
            tag.transform.localRotation = Quaternion.identity;

            tags.Add(tag);
        }
    }

    public void CaretBug()
    {
    }
    
    private void ClearTags()
    {
        var grid = transform.ChildAt("Tags/Grid");

        // Every child of the grid is destroyed. Destroy takes effect at the end of the frame, so
        // the old tags stay in the hierarchy until then.
        foreach (Transform t in grid)
            Destroy(t.gameObject);

        tags.Clear();
    }

    public void SetLevelNameCharLimit(int limit)
    {
        nameBox.characterLimit = limit;
    }

    public int GetLevelNameCharLimit()
    {
        return nameBox.characterLimit;
    }

    public void SetFocusToLevelText()
    {
        nameBox.Select();
    }
}
