/*
 * Gives each entering ball a fixed upward push after StandardizeVelocity and raises its children
 * by 0.3. Every frame it then lowers them by 0.007 until they rest at 0, about 43 frames.
 */
using UnityEngine;

public class SmallBounceTile : Tile
{
	const float ImpulseMagnitude			= 0.068f;
	const float DisplacementHeight			= 0.3f;
	const float DescentSpeed				= 0.007f;

	float currentHeight;

	void Update()
	{
		foreach (Transform child in transform)
		{
			child.localPosition = new Vector3(0.0f, currentHeight, 0.0f);
		}

		this.currentHeight -= SmallBounceTile.DescentSpeed;
		this.currentHeight = Mathf.Clamp(this.currentHeight, 0, SmallBounceTile.DisplacementHeight);
	}

	public override float GetHeight() { return 0.1f; }

	public override char GetChar() { return 'b'; }

	public override void BallEnter(Ball ball)
	{
		base.BallEnter(ball);
		ball.StandardizeVelocity();
		ball.Velocity += Vector3.up * SmallBounceTile.ImpulseMagnitude;

		Scene.AudioManager.Play(AudioManager.SoundType.SmallBounce);

		// Ends contact at once, so the ball is treated as gone after the push.
		base.BallExit(ball);

		this.currentHeight = DisplacementHeight;
	}
}
