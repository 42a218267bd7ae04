/*
 * A round button with two icons, both coloured Light1. Pressed receives a state number but does
 * nothing here, leaving that behaviour to subclasses. If the button starts hidden, it is made
 * non-interactable and jumped to the "Invisible1" animator state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : RoundButton
{
	public override void Initialize(SceneManager scene, bool startVisible)
    {
		base.Initialize(scene, startVisible);

        Image image = this.gameObject.GetComponent<Image>();
        image.color = Config.GetColor(Config.Colors.Dark1);

		Image icon1 = this.gameObject.ComponentAt<Image>("Icon1");
		Image icon2 = this.gameObject.ComponentAt<Image>("Icon2");
        icon1.color = Config.GetColor(Config.Colors.Light1);
        icon2.color = Config.GetColor(Config.Colors.Light1);

        if (!startVisible)
        {
            Hide();
            gameObject.GetComponent<Animator>().Play("Invisible1");
        }
    }

    void Update()
    {

    }

    public virtual void Pressed(int state) { }
}
