/*
 * The settings panel. Initialize colours its buttons from Config, one button toggles the Twitter
 * connection, and deleting saves takes two steps whose confirmation the "Mask/Anchor" Animator
 * shows and hides. Each button handler plays the UI button sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsBox : MonoBehaviour
{
    private Button TwitterAuth;
    private Animator deleteSaves;
    private SceneManager scene;

    public bool Visible { get; set; }

    public void Initialize(SceneManager scene)
    {
		this.scene = scene;
        deleteSaves = this.gameObject.ComponentAt<Animator>("Mask/Anchor");
    
        // One colour block is shared by four buttons: Light1 normally and on hover, Base while
        // pressed. A multiplier of 1 leaves the colours unscaled, and unset fields such as the
        // disabled colour keep their zero defaults.
        ColorBlock block = new ColorBlock();
        block.colorMultiplier = 1f;
        block.normalColor = Config.GetColor(Config.Colors.Light1);
        block.highlightedColor = Config.GetColor(Config.Colors.Light1);
        block.pressedColor = Config.GetColor(Config.Colors.Base);

        TwitterAuth = this.transform.FindChild("TwitterButton").GetComponent<Button>();
        TwitterAuth.colors = block;
        this.gameObject.ComponentAt<Button>("Mask/Anchor/Delete").colors = block;
        this.gameObject.ComponentAt<Button>("Mask/Anchor/Yes").colors = block;
        this.gameObject.ComponentAt<Button>("Mask/Anchor/No").colors = block;

        Color32 c = Config.GetColor(Config.Colors.Light2);
        // Converts Light2 to six hex digits; for example, r=255, g=128, b=0 gives "FF8000".
        string hexColor = c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        // In the credits text each "#" opens a rich-text colour tag and each "^" closes it, so
        // "#Art^" becomes "<color=#FF8000>Art</color>". Once replaced, the markers are gone from
        // the text.
        this.gameObject.ComponentAt<Text>("Credits/Container/Roles").text = this.gameObject.ComponentAt<Text>("Credits/Container/Roles").text
            .Replace("#", "<color=#" + hexColor + ">")
            .Replace("^", "</color>");
    }

    public void ConnectTwitter()
    {
        scene.AudioManager.Play(AudioManager.SoundType.UIButton);
        // Logging out refreshes the button at once. A login completes later, so this branch does
        // not update the button text.
        if (scene.TwitterClient.IsLoggedIn)
        {
            scene.TwitterClient.LogOut();
            RefreshConnectTwitterButton();
            scene.Popup.Show(Config.MessageLogoutDone, 2f);
        }
        else
        {
            scene.TwitterClient.LogIn();
        }
    }

    public void RefreshConnectTwitterButton()
    {
        var text = TwitterAuth.transform.FindChild("Text").GetComponent<Text>();
        text.text = scene.TwitterClient.IsLoggedIn ? "Disconnect Twitter" : "Connect Twitter";
    }

    public void ClearSaves()
    {
        // Clears both the stored records and the ticks on screen, then hides the confirmation.
        scene.SaveManager.Clear();
        scene.ListBox.ClearTicks();
        scene.Popup.Show("Saves deleted", 2f);
        deleteSaves.SetTrigger("Hide");
        scene.AudioManager.Play(AudioManager.SoundType.UIButton);
    }

    public void ShowConfirmation()
    {
        deleteSaves.SetTrigger("Show");
        scene.AudioManager.Play(AudioManager.SoundType.UIButton);
    }

    public void HideConfirmation()
    {
        deleteSaves.SetTrigger("Hide");
        scene.AudioManager.Play(AudioManager.SoundType.UIButton);
    }
}
