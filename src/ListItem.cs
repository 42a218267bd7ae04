/*
 * One row of the level list. It shows the level name, a selection highlight, and tick and star
 * icons that are hidden by scaling them to zero and revealed by scaling them up. Clicks are
 * forwarded to ListBox with the index stored in the GameObject's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItem : MonoBehaviour
{
    private SceneManager scene;
    private bool selected;
    private Image image;
    private Image tick;
    private Image star;

    public void Initialize(SceneManager scene, string text)
    {
		this.scene = scene;
        this.gameObject.ComponentAt<Text>("Text").text = text;
        this.image = gameObject.GetComponent<Image>();
        this.image.color = Config.GetColor(Config.Colors.Dark1);
        // The highlight starts hidden, and SetSelected toggles it afterwards.
        this.image.enabled = false;
        this.tick = gameObject.ComponentAt<Image>("Tick");
        this.tick.transform.localScale = Vector3.zero;
        this.star = gameObject.ComponentAt<Image>("Star");
        this.star.transform.localScale = Vector3.zero;
    }

    public void Pressed()
    {
        // The row highlights itself only when ListBox accepts the click; the load-more entry is
        // refused.
        if (scene.ListBox.ItemClicked(int.Parse(this.gameObject.name)))
            SetSelected(true);
    }

    public void SetSelected(bool selected)
    {
        this.selected = selected;
        this.image.enabled = selected;
    }

    public bool IsSelected()
    {
        return this.selected;
    }

    public void Tick()
    {
        // Rounding the scale tells whether the tick is already showing, so a repeated call does
        // not animate it again. A mid-tween value such as 0.4 rounds to 0 and still counts as
        // hidden.
        if (Mathf.RoundToInt(this.tick.transform.localScale.x) == 0)
        {
            float delay = 0f;

            // A visible star shrinks away over 0.3 s first. The tick's growth is delayed by the
            // same 0.3 s so the two animations do not overlap.
            if (Mathf.RoundToInt(this.star.transform.localScale.x) != 0)
            {
                delay = 0.3f;
                iTween.ScaleTo(
                    this.star.gameObject,
                    iTween.Hash(
                        "x", 0f,
                        "y", 0f,
                        "z", 0f,
                        "time", 0.3f,
                        "easeType", "easeOutBack"
                    )
                );
            }

            iTween.ScaleTo(
                this.tick.gameObject,
                iTween.Hash(
                    "x", 1f,
                    "y", 1f,
                    "z", 1f,
                    "time", 0.3f,
                    "delay", delay,
                    "easeType", "easeOutBack"
                )
            );
        }
    }

    public void Untick()
    {
        this.tick.transform.localScale = Vector3.zero;
    }

    public void Star()
    {
        this.star.transform.localScale = Vector3.one;
    }
}
