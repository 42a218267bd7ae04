/// <summary>
/// Shows the settings box when it is hidden and hides it when it is shown, then plays the button
/// sound.
/// </summary>
public class SettingsButton : ToggleButton
{
	public override void Pressed(int state)
	{
		if (scene.SettingsBox.Visible)
		{
			scene.HideSettingsBox();
		}
		else
		{
			scene.ShowSettingsBox();
		}

		scene.AudioManager.Play(AudioManager.SoundType.UIButton);
	}
}
