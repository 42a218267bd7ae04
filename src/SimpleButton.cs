/*
 * A round button with one icon, coloured from Config. If it starts hidden, it is made
 * non-interactable and jumped straight to the "Invisible" animator state. Pressed is an empty
 * virtual hook for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleButton : RoundButton
{
    public override void Initialize(SceneManager scene, bool startVisible)
    {
        base.Initialize(scene, startVisible);

        Image image = this.gameObject.GetComponent<Image>();
        image.color = Config.GetColor(Config.Colors.Dark1);

        Image icon = this.transform.FindChild("Icon").GetComponent<Image>();
        icon.color = Config.GetColor(Config.Colors.Light1);

        if (!startVisible)
        {
            Hide();
            gameObject.GetComponent<Animator>().Play("Invisible");
        }
    }

    void Update()
    {

    }

    public virtual void Pressed() { }
}
