/*
 * Drives a marker made of child renderers that highlights a cell of the level, plus a tutorial
 * sequence that pulses the marker, a canvas highlight image and the scene's tutorial arrow.
 * Initialize stores the scene and must precede Update, which reads scene.TutorialArrow every
 * frame. EnableTutorialMode starts at step 0, SetStep moves between the three steps while tutorial
 * mode is on, and DisableTutorialMode restores the opaque colour and hides everything. Colours are
 * written to sharedMaterial, so every renderer using those materials changes with them.
 */
using UnityEngine;

using UnityEngine.UI;

public class Outline : MonoBehaviour
{
    const float InitialDelay = 1.2f;

    SceneManager scene;

    public bool TutorialMode { get; private set; }
    public int Step { get; private set; }

    float enableTime = 0;
    float alpha;
    Color initialColor;
    float targetArrowAlpha;

    public void Initialize(SceneManager scene)
    {
        this.scene = scene;

        // Forces the material's alpha to 1 and keeps that as initialColor, the opaque colour that
        // DisableTutorialMode restores.
        Color color = transform.FindChild("Quad").renderer.sharedMaterial.color;
        transform.FindChild("Quad").renderer.sharedMaterial.color = new Color(color.r, color.g, color.b, 1);
        initialColor = transform.FindChild("Quad").renderer.sharedMaterial.color;
        
        Hide();
    }

    public void Hide()
    {
        // The marker stays visible while the tutorial runs, so step 2 hides the children directly
        // instead of calling Hide.
        if (TutorialMode) { return; }
        foreach (Transform child in transform)
        {
            child.renderer.enabled = false;
        }
    }

    public void Show()
    {
        foreach (Transform child in transform)
        {
            child.renderer.enabled = true;
        }
    }

    public void SetPosition(Vector3 localPosition)
    {
        Show();
        transform.localPosition = new Vector3(localPosition.x, 0, localPosition.z);
    }

    public void EnableTutorialMode()
    {
        TutorialMode = true;
        SetStep(0);
        enableTime = Time.time;
        Show();
    }

    public void DisableTutorialMode()
    {
        if (!TutorialMode) { return; }
        TutorialMode = false;
        alpha = initialColor.a;
        targetArrowAlpha = 0;
        foreach (Transform child in transform)
        {
            child.renderer.sharedMaterial.color = initialColor;
        }
        Hide();
        scene.gameObject.ComponentAt<Image>("Canvas/TutorialHighlight").enabled = false;
    }

    void Update()
    {
        // Runs before the tutorial check so the arrow keeps easing toward 0 after tutorial mode
        // ends. Each frame closes 10% of the gap, so 1 becomes 0.9, then 0.81.
        Color color = scene.TutorialArrow.GetComponent<SpriteRenderer>().color;
        scene.TutorialArrow.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, Mathf.Lerp(color.a, targetArrowAlpha, .1f));

        if (!TutorialMode)
        {
            return;
        }

        if (scene.CurrentView == SceneManager.View.TwitterList ||
            scene.CurrentView == SceneManager.View.Settings)
        {
            alpha = 0;
            targetArrowAlpha = 0;
        }
        else if (Time.time - enableTime < InitialDelay)
        {
            alpha = 0;
            targetArrowAlpha = 0;
        }
        else
        {
            // Pulses between 0 and 1 with a period of 2π/3, about 2.1 seconds.
            alpha = 0.5f + Mathf.Cos(Time.time * 3) * .5f;
            targetArrowAlpha = Step == 2 ? 0 : 1;
        }

        Color newColor = new Color(initialColor.r, initialColor.g, initialColor.b, alpha);
        foreach (Transform child in transform)
        {
            child.renderer.sharedMaterial.color = newColor;
        }
        scene.gameObject.ComponentAt<Image>("Canvas/TutorialHighlight").color = newColor;
    }

    public void SetStep(int step)
    {
        if (!TutorialMode) { return; }
        this.Step = step;
        switch (step)
        {
            case 0:
                // Aspect ratios above 1.51 use (11, 0, 0), and narrower screens use (11, 0, 2).
                this.SetPosition(Config.AspectRatio > 1.51f ? new Vector3(11, 0, 0) : new Vector3(11, 0, 2));
                scene.gameObject.ComponentAt<Image>("Canvas/TutorialHighlight").enabled = false;
                Show();
                break;

            case 1:
                this.SetPosition(new Vector3(5, 0, 5));
                scene.gameObject.ComponentAt<Image>("Canvas/TutorialHighlight").enabled = false;
                Show();
                break;

            case 2:
                foreach (Transform child in transform)
                {
                    child.renderer.enabled = false;
                }
                scene.gameObject.ComponentAt<Image>("Canvas/TutorialHighlight").enabled = true;
                break;
        }
    }
}
