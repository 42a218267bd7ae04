/*
 * A header tab of the level list, identified by its TabType. Selecting a tab sends "Deselected" to
 * the others and rebuilds the list for this type. If that type holds at most one tweet or mention,
 * it either starts the Twitter login or plays the "LoadFlip" animation. Refreshing asks the
 * Twitter client to fetch this type's data, and Loaded ends the loading animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListTab : MonoBehaviour
{
    public enum TabType { BuiltIn, Twitter, Mentions }

    public TabType Type;
    public Animator Animator;
    private SceneManager scene;

    public void Initialize(SceneManager scene)
    {
		this.scene = scene;
        // The public Animator field is replaced at startup with the component on this object.
        this.Animator = gameObject.GetComponent<Animator>();
        this.gameObject.GetComponent<Image>().color = Config.GetColor(Config.Colors.Dark1);
        this.gameObject.ComponentAt<Image>("Icon").color = Config.GetColor(Config.Colors.Light1);
        this.gameObject.ComponentAt<Image>("Loading").color = Config.GetColor(Config.Colors.Light1);
    }

    private void Selected()
    {
        foreach (var tab in scene.ListTabs)
        {
            // Skipping this tab means only the other tabs receive "Deselected".
            if (tab.Value.Type == this.Type)
                continue;
            tab.Value.Animator.SetTrigger("Deselected");
        }

        // Rebuilding only on a change keeps the items and scroll position when the shown tab is
        // selected again.
        if (scene.ListBox.CurrentlyShownTab != this.Type)
            scene.ListBox.SetItems(this.Type);

        // A count of 0 or 1 is treated as not yet loaded.
        if ((this.Type == TabType.Twitter && scene.TwitterClient.Tweets.Count <= 1) ||
            (this.Type == TabType.Mentions && scene.TwitterClient.Mentions.Count <= 1))
        {
            if (!scene.TwitterClient.IsLoggedIn)
                scene.TwitterClient.LogIn();
            else
                this.gameObject.GetComponent<Animator>().Play("LoadFlip");
        }
            

        scene.AudioManager.Play(AudioManager.SoundType.TabHeader);
    }

    private void Refreshed()
    {
        switch (this.Type)
        {
            case TabType.BuiltIn:
                // Built-in levels need no fetch, so loading ends at once.
                this.Animator.SetTrigger("Loaded");
                break;
            case TabType.Twitter:
                scene.TwitterClient.FetchTweets();
                break;
            case TabType.Mentions:
                scene.TwitterClient.FetchMentions();
                break;
        }
    }

    public void Loaded()
    {
        // "Loaded" is set only while a load animation is playing, so a call at any other time does
        // not leave a pending trigger on the Animator.
        if (this.Animator.GetCurrentAnimatorStateInfo(0).IsName("LoadFlip") ||
            this.Animator.GetCurrentAnimatorStateInfo(0).IsName("Loading"))
            this.Animator.SetTrigger("Loaded");
    }

    public void StartBobbing()
    {
        Animator.SetTrigger("Bob");
    }
}
