/// <summary>
/// Starts the scene's tweet process and plays the UI button sound.
/// </summary>
public class SendTweetButton : SimpleButton
{
	public override void Pressed()
	{
		scene.StartTweetProcess();
		scene.AudioManager.Play(AudioManager.SoundType.UIButton);
	}
}
