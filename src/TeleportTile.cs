/*
 * Moves a ball from one teleport tile to its partner when it rolls near the centre, while a flag
 * shared by every instance is on; YellowButtonTile flips that flag through ToggleState. Reset
 * pairs each tile with the first other 'k' tile in the list, and both Initialize and Reset turn
 * the flag back on. Update fades the overlays toward full colour and brighter while the flag is
 * on, and toward monochrome and dimmer while it is off.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeleportTile : Tile
{
	const float ActivationDistance	= 0.11f;
	const float MonochromeSpeed		= 0.03f;
	const float BrightnessSpeed		= 0.005f;
	const float MaxMonochrome		= 1f;
	const float MinMonochrome		= 0.0f;
	const float MaxBrightness		= 0.8f;
	const float MinBrightness		= 0.6f;

	/// <summary>
	/// Static, so toggling it affects every teleport tile at once.
	/// </summary>
	static bool isActive;

	float currentMonochrome;
	float currentBrightness;
	/// <summary>
	/// SetShaderColor sets this to -0.15 for movable tiles, and it is added after clamping, so an
	/// active movable tile's overlays get brightness 0.65.
	/// </summary>
	float brightnessModifier;
	TeleportTile otherTeleportTile;

	GameObject baseOverlay;
	GameObject topOverlay;

	public override void Initialize(SceneManager scene)
	{
		base.Initialize(scene);

		baseOverlay = this.gameObject.ChildAt("BaseOverlay");
		topOverlay = this.gameObject.ChildAt("TopOverlay");

		ResetValues();
	}

	void Update()
	{
		// Monochrome takes about 34 frames to cross its range, and brightness takes 40.
		if (isActive)
		{
			this.currentBrightness += TeleportTile.BrightnessSpeed;
			this.currentMonochrome -= TeleportTile.MonochromeSpeed;
		}
		else
		{
			this.currentBrightness -= TeleportTile.BrightnessSpeed;
			this.currentMonochrome += TeleportTile.MonochromeSpeed;
		}

		this.currentBrightness = Mathf.Clamp(this.currentBrightness, TeleportTile.MinBrightness, TeleportTile.MaxBrightness);
		this.currentMonochrome = Mathf.Clamp(this.currentMonochrome, TeleportTile.MinMonochrome, TeleportTile.MaxMonochrome);

		baseOverlay.renderer.material.SetFloat("_EffectAmount", currentMonochrome);
		topOverlay.renderer.material.SetFloat("_EffectAmount", currentMonochrome);
		baseOverlay.renderer.material.SetFloat("_Brightness", currentBrightness + brightnessModifier);
		topOverlay.renderer.material.SetFloat("_Brightness", currentBrightness + brightnessModifier);
	}

	public override float GetHeight() { return 0.1f; }

	public override char GetChar() { return 'k'; }

	public override void BallEnter(Ball ball)
	{
		base.BallEnter(ball);

		if (this.otherTeleportTile != null && ball.RolledIn && TeleportTile.isActive && ball.TargetTeleportTile == null)
		{
			Scene.AudioManager.Play(AudioManager.SoundType.Teleport);
		}
	}

	public override void BallStay(Ball ball)
	{
		base.BallStay(ball);

		// Without the flag on or a partner, the ball just rolls over the tile.
		if (!isActive || this.otherTeleportTile == null)
		{
			return;
		}

		float ballRadius = ball.transform.localScale.x * 0.5f;

		// Fires within the ball's radius plus 0.11 of the centre, so a ball of scale 0.2 fires
		// inside 0.21. Skipping a ball whose target is this tile keeps it from being sent straight
		// back after it arrives.
		if (Vector3.Distance(ball.transform.localPosition, transform.localPosition) < ballRadius + TeleportTile.ActivationDistance && ball.TargetTeleportTile != this)
		{
			if (ball.Velocity.y < 0.003f)
			{
				ball.TargetTeleportTile = otherTeleportTile;
				// Only x and z change; the ball keeps its own height.
				ball.transform.localPosition = new Vector3(otherTeleportTile.transform.localPosition.x, ball.transform.localPosition.y, otherTeleportTile.transform.localPosition.z);
			}
		}
	}

	public override void BallExit(Ball ball)
	{
		base.BallExit(ball);

		if (isActive)
		{
			// The target is cleared only while the flag is on.
			ball.TargetTeleportTile = null;
		}
	}

	public override void Reset(List<Tile> tiles)
	{
		base.Reset(tiles);

		this.ResetValues();

		this.otherTeleportTile = null;

		// With tiles A, B and C in that order, A pairs with B, B with A and C with A, so C sends
		// balls to A but no tile sends balls to C.
		foreach (Tile tile in tiles)
		{
			if (tile.GetChar() == 'k' && tile != this)
			{
				this.otherTeleportTile = (TeleportTile)tile;
				break;
			}
		}
	}
	
	public static void ToggleState() { TeleportTile.isActive = !TeleportTile.isActive; }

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

			transform.FindChild("TopOverlay").renderer.material = Scene.MaterialStorage.Materials["TeleportTop"];
			transform.FindChild("BaseOverlay").renderer.material = Scene.MaterialStorage.Materials["TeleportBase"];
		}
		else
		{
			transform.FindChild("Block").renderer.material = Scene.MaterialStorage.GetTileMaterial(GetChar(), TileButton.Count == 0
				? MaterialStorage.MaterialVariant.ZeroCount
				: MaterialStorage.MaterialVariant.Normal);

			if (TileButton.Count == 0)
			{
				transform.FindChild("TopOverlay").renderer.material = Scene.MaterialStorage.Materials["TeleportTop#"];
				transform.FindChild("BaseOverlay").renderer.material = Scene.MaterialStorage.Materials["TeleportBase#"];
			}
			else
			{
				transform.FindChild("TopOverlay").renderer.material = Scene.MaterialStorage.Materials["TeleportTop"];
				transform.FindChild("BaseOverlay").renderer.material = Scene.MaterialStorage.Materials["TeleportBase"]; 
			}
		}

		if (IsMovable)
		{
			brightnessModifier = -0.15f;
		}
		else
		{
			brightnessModifier = 0f;
		}
	}

	void ResetValues()
	{
		currentMonochrome = 0.0f;
		currentBrightness = TeleportTile.MaxBrightness;
		
		TeleportTile.isActive = true;
	}
}
