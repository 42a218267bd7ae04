/*
 * Pushes a ball along the tile's facing until its speed reaches a cap. It stops interacting once a
 * ball leaves with horizontal speed above 0.005, until Reset turns it back on.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartTile : Tile
{
	const float AccelerationMagnitude		= 0.008f;
	/// <summary>
	/// Equals 0.066, reached after about nine pushes of 0.008 from rest.
	/// </summary>
	const float MaximumVelocity				= AccelerationMagnitude * 8.25f;

	bool interact = true;

	public override float GetHeight() { return 0.1f; }

	public override char GetChar()
	{
		// Each rounded yaw of 0, 90, 180 or 270 maps to its own character; any other yaw throws.
		int y = Mathf.RoundToInt(this.transform.rotation.eulerAngles.y);
		
		switch (y)
		{
			case 0:
				return '{';
			case 90:
				return '[';
			case 180:
				return '}';
			case 270:
				return ']';
			default:
				throw new UnityException("Rotation not normalized.");
		}
	}

	public override void BallEnter(Ball ball)
	{
		base.BallEnter(ball);

		if (!interact)
		{
			return;
		}
		
		Scene.AudioManager.Play(AudioManager.SoundType.StartTile);
	}

	public override void BallStay(Ball ball)
	{
		if (!this.interact)
		{
			return;
		}
		
		base.BallStay(ball);

		if (ball.Velocity.magnitude > MaximumVelocity)
		{
			ball.Velocity = ball.Velocity.normalized * MaximumVelocity;
			return;
		}
		
		float theta = this.transform.localRotation.eulerAngles.y * Mathf.Deg2Rad;
		// At yaw 0 the push points along +x; at 90 it points along -z, since z uses minus the
		// sine.
		Vector3 acceleration = new Vector3(Mathf.Cos(theta) * AccelerationMagnitude, 0.0f, -1.0f * Mathf.Sin(theta) * AccelerationMagnitude);
		
		ball.Velocity += acceleration;
	}

	public override void BallExit(Ball ball)
	{
		base.BallExit(ball);
		ball.StandardizeVelocity();

		// Only horizontal speed counts, so a ball leaving by a vertical bounce keeps the tile
		// active.
		if (Mathf.Abs(ball.Velocity.x) > 0.005f || Mathf.Abs(ball.Velocity.z) > 0.005f)
		{
			this.interact = false;
		}
	}

	public override void Reset(List<Tile> tiles)
	{
		base.Reset(tiles);
		this.interact = true;
	}
}
