/*
 * Acts as a press plate: each time a ball enters, it flips the shared teleport flag, lowers its
 * top overlay and plays its sound; leaving or Reset raises the top again. Materials follow
 * IsMovable when no TileButton is attached, and whether the TileButton count is zero otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class YellowButtonTile : Tile
{
	/// <summary>
	/// Local y of the top overlay when released and when pressed.
	/// </summary>
	const float MaxHeight			= 0.2001f;
	const float MinHeight			= 0.1011f;

	bool pressed;
	Transform buttonTopTransform;

	public override float GetHeight() { return 0.1f; }

	public override char GetChar() { return 'l'; }

	public override void BallEnter(Ball ball)
	{
		base.BallEnter(ball);

		// Each entry flips the flag, so two entries restore it; leaving does not change it.
		TeleportTile.ToggleState();
		this.pressed = true;

		UpdateTop();

		Scene.AudioManager.Play(AudioManager.SoundType.YellowButton);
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

		// Only the top is raised here; TeleportTile's own Reset turns the flag back on.
		UpdateTop();
	}

	/// <summary>
	/// In photo mode the materials are left unchanged.
	/// </summary>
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

			transform.FindChild("TopOverlay").renderer.material = Scene.MaterialStorage.Materials["YellowTop"];
			transform.FindChild("BaseOverlay").renderer.material = Scene.MaterialStorage.Materials["YellowBase"];
		}
		else
		{
			transform.FindChild("Block").renderer.material = Scene.MaterialStorage.GetTileMaterial(GetChar(), TileButton.Count == 0
				? MaterialStorage.MaterialVariant.ZeroCount
				: MaterialStorage.MaterialVariant.Normal);
			
			if (TileButton.Count == 0)
			{
				transform.FindChild("TopOverlay").renderer.material = Scene.MaterialStorage.Materials["YellowTop#"];
				transform.FindChild("BaseOverlay").renderer.material = Scene.MaterialStorage.Materials["YellowBase#"];
			}
			else
			{
				transform.FindChild("TopOverlay").renderer.material = Scene.MaterialStorage.Materials["YellowTop"];
				transform.FindChild("BaseOverlay").renderer.material = Scene.MaterialStorage.Materials["YellowBase"];
			}
		}
	}

	/// <summary>
	/// Looks up TopOverlay once and caches it, then moves only its y.
	/// </summary>
	void UpdateTop()
	{
		float targetHeight = this.pressed ? YellowButtonTile.MinHeight : YellowButtonTile.MaxHeight;
		
		if (buttonTopTransform == null)
		{
			buttonTopTransform = transform.FindChild("TopOverlay");
		}
		
		buttonTopTransform.localPosition = new Vector3(buttonTopTransform.localPosition.x, targetHeight, buttonTopTransform.localPosition.z);
	}
}
