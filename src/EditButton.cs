/*
 * Plays the button sound and toggles the scene's edit view; the state argument goes unused.
 */
using UnityEngine;

public class EditButton : ToggleButton
{
	public override void Pressed(int state)
	{
		this.scene.AudioManager.Play(AudioManager.SoundType.UIButton);
		this.scene.ToggleEditView();
	}
}
