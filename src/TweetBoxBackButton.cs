/// <summary>
/// Hides the tweet box and plays the UI button sound.
/// </summary>
public class TweetBoxBackButton : SimpleButton
{
	public override void Pressed()
	{
		this.scene.HideTweetBox();
		scene.AudioManager.Play(AudioManager.SoundType.UIButton);
	}
}
