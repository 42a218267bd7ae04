/// <summary>
/// Toggles the scene's level list view and plays the button sound; the state argument goes unused.
/// </summary>
public class LevelsButton : ToggleButton
{
	public override void Pressed(int state)
	{
		scene.ToggleListView();
		scene.AudioManager.Play(AudioManager.SoundType.UIButton);
	}
}
