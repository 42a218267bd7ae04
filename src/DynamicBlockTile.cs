/*
 * Raises and lowers a block in fixed steps, following a rise flag that every instance shares and
 * that ToggleState flips. Each FixedUpdate moves a height offset toward its limit and clamps it to
 * between -0.9 and 0. It then places every child and the box collider's center at that offset plus
 * 0.45, while GetHeight reports 1 plus the offset. Tiles with a TileButton skip this motion, and
 * Reset sets the shared flag back to rising and the offset to full height.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicBlockTile : Tile
{
	/// <summary>
	/// Static, so one ToggleState call moves every such block at once, and any instance's Reset
	/// sets it back to true for all of them.
	/// </summary>
	public static bool Ascending = true;
	const float Speed			= 0.02f;
	const float MaxHeight		= 0f;
	const float MinHeight		= -0.9f;

	float currentHeight;

	void FixedUpdate()
	{
		if (TileButton != null)
		{
			return;
		}

		if (Ascending)
		{
			// Rising steps by 0.04, twice Speed, so a full rise from -0.9 takes about 23 steps
			// against 45 to fall.
			currentHeight += 0.04f;
		}
		else
		{
			currentHeight -= Speed;
		}

		currentHeight = Mathf.Clamp(currentHeight, DynamicBlockTile.MinHeight, DynamicBlockTile.MaxHeight);

		foreach (Transform child in transform)
		{
			// At the lowest offset of -0.9 the children sit at -0.45; at 0 they sit at 0.45.
			child.localPosition = new Vector3(0.0f, currentHeight + 0.45f, 0.0f);
		}

		BoxCollider collider = gameObject.GetComponent<BoxCollider>();
		collider.center = new Vector3(collider.center.x, currentHeight + 0.45f, collider.center.z);
	}

	public override char GetChar() { return 'j'; }

	public static void ToggleState() { Ascending = !Ascending; }

	public override float GetHeight() { return 1.0f + currentHeight; }

	public override void Reset(List<Tile> tiles)
	{
		base.Reset(tiles);
		Ascending = true;
		currentHeight = 0.0f;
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
					child.renderer.material = Scene.MaterialStorage.Materials["SingleStripe"];
				}
				else
				{
					child.renderer.material = Scene.MaterialStorage.Materials["DynamicTop"];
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
					child.renderer.material = Scene.MaterialStorage.Materials["SingleStripe" + (TileButton.Count == 0 ? "#" : string.Empty)];
				}
				else
				{
					child.renderer.material = Scene.MaterialStorage.Materials["DynamicTop" + (TileButton.Count == 0 ? "#" : string.Empty)];
				}
			}
		}
	}
}
