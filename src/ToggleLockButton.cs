/*
 * Flips the selected tile's movable flag and recolours it, but only in the edit view and never for
 * start or finish tiles. RefreshState shows the second idle animation only when the selected tile
 * is movable.
 */
using UnityEngine;

public class ToggleLockButton : ToggleButton
{
	public override void Pressed(int state)
	{
		if (scene.Level.SelectedTile != null && scene.CurrentView == SceneManager.View.Edit)
		{
			if (scene.Level.SelectedTile.GetComponent<StartTile>() != null || scene.Level.SelectedTile.GetComponent<FinishTile>() != null)
			{
				return;
			}

			scene.Level.SelectedTile.IsMovable = !scene.Level.SelectedTile.IsMovable;
			scene.Level.SelectedTile.SetShaderColor();
			scene.AudioManager.Play(AudioManager.SoundType.UIButton);
		}
	}

	public void RefreshState()
	{
		if (!gameObject.GetComponent<UnityEngine.UI.Button>().IsInteractable())
		{
			return;
		}

		Animator animator = gameObject.GetComponent<Animator>();

		if (scene.Level.SelectedTile == null || !scene.Level.SelectedTile.IsMovable)
		{
			animator.Play("Idle1");
		}
		else
		{
			animator.Play("Idle2");
		}
	}
}
