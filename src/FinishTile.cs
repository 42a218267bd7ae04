/*
 * Slows the first ball that has rolled onto it. Once a ball's speed falls below 0.001, it marks
 * itself finished and asks the level to check for a win; Reset clears both.
 */
using UnityEngine;
using System.Collections.Generic;

public class FinishTile : Tile
{
	bool finished;
	Ball firstBall;

	public override float GetHeight() { return 0.1f; }

	public override char GetChar() { return '!'; }

	public override void BallEnter(Ball ball)
	{
		base.BallEnter(ball);

		if (ball.VerticalBounce > 0.0f || finished)
		{
			return;
		}

		Scene.AudioManager.Play(AudioManager.SoundType.FinishTile);
	}

	public override void BallStay(Ball ball)
	{
		if (firstBall == null && ball.RolledIn)
		{
			firstBall = ball;
		}

		if (ball.RolledIn && ball == firstBall)
		{
			// Scaling by 0.85 each step takes a speed of 0.05 below 0.001 in 25 steps.
			ball.Velocity *= 0.85f;
		}

		if (!this.finished)
		{
			if (ball.Velocity.magnitude < 0.001f)
			{
				// Setting the flag first means the win check runs only once until Reset.
				this.finished = true;

				Scene.Level.CheckForWin();
			}
		}
	}

	public override void Reset(List<Tile> tiles)
	{
		base.Reset(tiles);
		this.finished = false;
		firstBall = null;
	}
}
