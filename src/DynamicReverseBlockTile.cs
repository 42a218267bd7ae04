/*
 * Moves a block through three heights, 0, 0.4 and 0.9, chosen by a static index that every
 * instance shares and that ToggleState advances. Each FixedUpdate steps the height toward the
 * current target, up by 0.04 or down by Speed, and clamps it so it never passes the target.
 * Children and the box collider's center are placed at the height minus 0.45, and GetHeight
 * returns the height itself. Tiles with a TileButton do not move, and Reset restarts the cycle at
 * height 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicReverseBlockTile : Tile
{
	public static int State;

	const float Speed = 0.02f;
	static readonly float[] Heights = { 0.0f, 0.4f, 0.9f };

	float currentHeight;

	void FixedUpdate()
	{
		if (TileButton != null)
		{
			return;
		}

		float targetHeight = DynamicReverseBlockTile.Heights[DynamicReverseBlockTile.State];

		if (currentHeight < targetHeight)
		{
			currentHeight += 0.04f;
			// Clamp only caps at the target here: from 0.38 a step gives 0.42, which is cut back
			// to 0.4.
			currentHeight = Mathf.Clamp(currentHeight, currentHeight, targetHeight);
		}
		else
		{
			// When the height is already at the target, this branch subtracts and then clamps back
			// up, so the height holds steady.
			currentHeight -= Speed;
			currentHeight = Mathf.Clamp(currentHeight, targetHeight, currentHeight);
		}

		foreach (Transform child in transform)
		{
			child.localPosition = new Vector3(0.0f, currentHeight - 0.45f, 0.0f);
		}

		BoxCollider collider = gameObject.GetComponent<BoxCollider>();
		collider.center = new Vector3(collider.center.x, currentHeight - 0.45f, collider.center.z);
	}

	public override char GetChar() { return 'n'; }

	/// <summary>
	/// Wraps after the last height, so index 2 becomes 0 and the block heads back to height 0.
	/// </summary>
	public static void ToggleState() { State = (State + 1) % DynamicReverseBlockTile.Heights.Length; }

	public override float GetHeight() { return 0.0f + currentHeight; }

	public override void Reset(List<Tile> tiles)
	{
		base.Reset(tiles);
		State = 0;
		// The height jumps straight to 0 with no animation.
		currentHeight = DynamicReverseBlockTile.Heights[0];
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

			foreach (Transform child in transform.FindChild("Block"))
			{
				if (child.gameObject.name == "SideOverlay")
				{
					child.renderer.material = Scene.MaterialStorage.Materials["DoubleStripe"];
				}
				else
				{
					child.renderer.material = Scene.MaterialStorage.Materials["ReverseTop"];
				}
			}
		}
		else
		{
			transform.FindChild("Block").renderer.material = Scene.MaterialStorage.GetTileMaterial(GetChar(), TileButton.Count == 0
				? MaterialStorage.MaterialVariant.ZeroCount
				: MaterialStorage.MaterialVariant.Normal);

			foreach (Transform child in transform.FindChild("Block"))
			{
				if (child.gameObject.name == "SideOverlay")
				{
					child.renderer.material = Scene.MaterialStorage.Materials["DoubleStripe" + (TileButton.Count == 0 ? "#" : string.Empty)];
				}
				else
				{
					child.renderer.material = Scene.MaterialStorage.Materials["ReverseTop" + (TileButton.Count == 0 ? "#" : string.Empty)];
				}
			}
		}
	}
}
