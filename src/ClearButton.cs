/// <summary>
/// Destroys the level's movable tiles through DestroyMovableTiles(true), then plays the UI button
/// sound.
/// </summary>
public class ClearButton : SimpleButton
{
	public override void Pressed()
	{
		scene.Level.DestroyMovableTiles(true);
		scene.AudioManager.Play(AudioManager.SoundType.UIButton);
	}
}
