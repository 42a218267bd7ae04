/// <summary>
/// Toggles between the edit and preview views and reloads the level on each switch.
/// </summary>
public class PreviewButton : ToggleButton
{
	string levelString;

	public override void Pressed(int state)
	{
		scene.AudioManager.Play(AudioManager.SoundType.UIButton);
		scene.SetView(scene.CurrentView == SceneManager.View.Preview ? SceneManager.View.Edit : SceneManager.View.Preview);

		if (scene.CurrentView == SceneManager.View.Preview)
		{
			// The level is saved on entering preview, so leaving preview tweens back to that same
			// saved string.
			levelString = Serializer.GetStringFromLevel(scene.Level.gameObject);
			scene.Level.TweenLevel(levelString, string.Empty, false);
		}
		else
		{
			scene.Level.TweenLevel(levelString, string.Empty, false);
		}
	}
}
