/*
 * Acts as a press plate: each time a ball enters, it advances both dynamic block kinds through
 * their static ToggleState, lowers its top overlay and plays its own sound. It also plays block
 * sounds chosen from the new block states. Leaving or Reset raises the top again. Materials follow
 * IsMovable when no TileButton is attached, and whether the TileButton count is zero otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class RedButtonTile : Tile
{
	/// <summary>
	/// Local y of the top overlay when released and when pressed.
	/// </summary>
	const float MaxHeight			= 0.2001f;
	const float MinHeight			= 0.1011f;

	bool pressed;
	Transform buttonTopTransform;

	public override float GetHeight() { return 0.1f; }

	public override char GetChar() { return 'i'; }

	public override void BallEnter(Ball ball)
	{
		base.BallEnter(ball);

		// Both toggles run on every entry, so both block kinds change together.
		DynamicBlockTile.ToggleState();
		DynamicReverseBlockTile.ToggleState();

		this.pressed = true;

		UpdateTop();

		Scene.AudioManager.Play(AudioManager.SoundType.RedButton);

		// Block sounds play only when the level text holds the matching block character, so
		// levels without those blocks stay quiet.
		if (Scene.Level.CurrentLevelString.ToLower().Contains("j"))
		{
			// Ascending is read after the toggle, so the sound matches the new direction.
			Scene.AudioManager.Play(DynamicBlockTile.Ascending ?
				AudioManager.SoundType.BlockFullRise :
				AudioManager.SoundType.BlockFall);
		}

		if (Scene.Level.CurrentLevelString.ToLower().Contains("n"))
		{
			// State 0 after the toggle means the blocks drop from 0.9 back to 0, hence the fall
			// sound; states 1 and 2 rise.
			Scene.AudioManager.Play(DynamicReverseBlockTile.State == 0 ?
				AudioManager.SoundType.BlockFall :
				AudioManager.SoundType.BlockHalfRise);
		}
	}

	public override void BallExit(Ball ball)
	{
		base.BallExit(ball);
		this.pressed = false;

		UpdateTop();
	}

	public override void Reset(List<Tile> tiles)
	{
		base.Reset(tiles);

		this.pressed = false;

		UpdateTop();
	}

	public override void SetShaderColor()
	{
		if (Config.PhotoMode)
		{
			return;
		}

		if (TileButton == null)
		{
			transform.FindChild("Block").renderer.material = Scene.MaterialStorage.GetTileMaterial(GetChar(), IsMovable
				? MaterialStorage.MaterialVariant.Unlocked
				: MaterialStorage.MaterialVariant.Normal);

			transform.FindChild("TopOverlay").renderer.material = Scene.MaterialStorage.Materials["RedTop"];
			transform.FindChild("BaseOverlay").renderer.material = Scene.MaterialStorage.Materials["RedBase"];
		}
		else
		{
			transform.FindChild("Block").renderer.material = Scene.MaterialStorage.GetTileMaterial(GetChar(), TileButton.Count == 0
				? MaterialStorage.MaterialVariant.ZeroCount
				: MaterialStorage.MaterialVariant.Normal);

			if (TileButton.Count == 0)
			{
				transform.FindChild("TopOverlay").renderer.material = Scene.MaterialStorage.Materials["RedTop#"];
				transform.FindChild("BaseOverlay").renderer.material = Scene.MaterialStorage.Materials["RedBase#"];
			}
			else
			{
				transform.FindChild("TopOverlay").renderer.material = Scene.MaterialStorage.Materials["RedTop"];
				transform.FindChild("BaseOverlay").renderer.material = Scene.MaterialStorage.Materials["RedBase"];
			}
		}
	}

	/// <summary>
	/// Looks up TopOverlay once and caches it, then changes only its y.
	/// </summary>
	void UpdateTop()
	{
		float targetHeight = this.pressed ? RedButtonTile.MinHeight : RedButtonTile.MaxHeight;

		if (buttonTopTransform == null)
		{
			buttonTopTransform = transform.FindChild("TopOverlay");
		}

		buttonTopTransform.localPosition = new Vector3(buttonTopTransform.localPosition.x, targetHeight, buttonTopTransform.localPosition.z);
	}
}
