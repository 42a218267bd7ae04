/*
 * A message banner that an Animator "Toggle" trigger shows and hides, with an optional start delay
 * and timed auto-hide. Update counts down the delay first, then the display time, and hides the
 * banner only when autoHide is set. The visible flag tracks which side of the toggle the animator
 * is on, so Show and Hide fire the trigger only on a real change.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup : MonoBehaviour
{
    private bool visible;
    private Animator animator;
    private float timeRemaining;
    private float delayRemaining;
    private string textAfterDelay;
    private bool autoHide;

    public string Text
    {
        get
        {
            return this.gameObject.ComponentAt<Text>("Text").text;
        }
        private set
        {
            this.gameObject.ComponentAt<Text>("Text").text = value;
        }
    }

    public void Initialize(SceneManager scene)
    {
        this.gameObject.GetComponent<Image>().color = Config.GetColor(Config.Colors.Dark1);
        this.animator = gameObject.GetComponent<Animator>();
	}

    // Update is called once per frame
    void Update()
    {
        // Check if it is time to show the popup
        if (delayRemaining > 0f)
        {
            // While a delay is pending the hide countdown is paused. When the delay runs out, the
            // deferred text is shown.
            delayRemaining -= Time.deltaTime;
            if (delayRemaining <= 0f)
                Show(textAfterDelay);

            // A delayed popup always auto-hides after the seconds given to the three-argument
            // Show. For example, Show("Hi", 3, 1) appears after about 1 s and hides about 3 s
            // later.
            autoHide = true;
            return;
        }

        // Check if it is time to hide the popup
        timeRemaining -= Time.deltaTime;
        if (visible && autoHide && timeRemaining <= 0f)
        {
            this.Hide();
        }
    }

    public void Show(string text, float seconds, float delay)
    {
        this.timeRemaining = seconds;
        this.delayRemaining = delay;
        this.textAfterDelay = text;
    }

    public void Show(string text, float seconds)
    {
        this.timeRemaining = seconds;
        this.Show(text);
        // autoHide is set after Show(text), which clears it when the popup first appears, so the
        // timed hide takes effect. For example, Show("Saved", 2) hides about 2 s later.
        this.autoHide = true;
    }

    public void Show(string text)
    {
        // Cancels any pending delayed show.
        this.delayRemaining = 0f;
        this.Text = text;
        if (!visible)
        {
            animator.SetTrigger("Toggle");
            this.visible = true;
            // An untimed show stays up until Hide or a timed Show is called.
            this.autoHide = false;
        }
    }

    public void Hide()
    {
        if (this.visible)
        {
            this.timeRemaining = 0f;
            animator.SetTrigger("Toggle");
            this.visible = false;
        }
    }

    public bool IsVisible()
    {
        return this.visible;
    }
}
