/// <summary>
/// Tweens the level to a string of 100 'a' characters, the character SimpleTile reports, then plays
/// the button sound.
/// </summary>
public class ClearEditorButton : SimpleButton
{
	public override void Pressed()
	{
		scene.Level.TweenLevel(new string('a', 100), string.Empty, false);
		scene.AudioManager.Play(AudioManager.SoundType.UIButton);
	}
}
