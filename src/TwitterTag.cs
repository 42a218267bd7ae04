/*
 * A selectable friend tag. Pressing it toggles the selection: the tag turns Base when selected and
 * Dark1 otherwise, and the Twitter client selects or deselects the friend by the displayed handle,
 * including the "@".
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitterTag : MonoBehaviour
{
    private SceneManager scene;
    private bool selected;

    public void Initialize(SceneManager scene, string handle, string name)
    {
		this.scene = scene;
        this.gameObject.ComponentAt<Text>("Handle").text = "@" + handle;
        this.gameObject.ComponentAt<Text>("Name").text = name;
        this.gameObject.GetComponent<Image>().color = Config.GetColor(Config.Colors.Dark1);
    }

    public void Pressed()
    {
        SetSelected(!selected);
    }

    public void SetSelected(bool selected)
    {
        this.selected = selected;
        this.gameObject.GetComponent<Image>().color = Config.GetColor(selected ? Config.Colors.Base : Config.Colors.Dark1);

        if (selected)
        {
            // If the client refuses the selection, the tag returns to unselected and Dark1.
            if (!scene.TwitterClient.SelectFriend(this.gameObject.ComponentAt<Text>("Handle").text))
            {
                this.gameObject.GetComponent<Image>().color = Config.GetColor(Config.Colors.Dark1);
                this.selected = false;
            }
        }
        else
        {
            scene.TwitterClient.DeselectFriend(this.gameObject.ComponentAt<Text>("Handle").text);
        }
    }

    public bool IsSelected()
    {
        return selected;
    }
}
