/// <summary>
/// Closes the tweet box.
/// </summary>
public class TweetBoxBackButton : SimpleButton
{
	public override void Pressed()
	{
		this.scene.HideTweetBox();
		scene.AudioWafer.Play(AudioWafer.SoundType.UIButton);
	}
}
