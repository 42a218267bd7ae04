/*
 * Carries a ball that enters flat along one of two accepted directions around a quarter circle
 * centred on a pole at one corner. The circle's radius is half the tile's scale. BallEnter chooses
 * the exit velocity and the angular speed, and BallStay advances the ball's polar angle each step
 * while holding its velocity at zero. BallExit hands back the saved velocity.
 */
using UnityEngine;

public class TurnTile : Tile
{
	const float BounceThreshold = 0.003f;

	Vector3 pole;

	public override float GetHeight() { return 0.1f; }

	public override char GetChar()
	{
		int y = Mathf.RoundToInt(this.transform.rotation.eulerAngles.y);
		
		switch (y)
		{
			case 0:
				return 'c';
			case 90:
				return 'd';
			case 180:
				return 'f';
			case 270:
				return 'e';
			default:
				throw new UnityException("Rotation not normalized.");
		}
	}

	public override void BallEnter(Ball ball)
	{
		base.BallEnter(ball);

		// A bouncing ball is not turned.
		if (Mathf.Abs(ball.Velocity.y) > TurnTile.BounceThreshold)
		{
			ball.InTurnableDirection = false;
			return;
		}

		float theta = transform.localRotation.eulerAngles.y * Mathf.Deg2Rad;

		// At yaw 0 the direction is +x and the cross product gives +z as its orthogonal, which
		// puts the pole at (-0.5, 0, -0.5) from the centre.
		Vector3 directionNormal = new Vector3(Mathf.Cos(theta), 0.0f, Mathf.Sin(-theta));
		Vector3 orthogonalDirectionNormal = Vector3.Cross(directionNormal, Vector3.up);
		
		float directionAngle = this.NormalizeAngle(Mathf.Atan2(directionNormal.z, directionNormal.x));
		float orthogonalDirectionAngle = this.NormalizeAngle(Mathf.Atan2(orthogonalDirectionNormal.z, orthogonalDirectionNormal.x));
		float ballAngle = this.NormalizeAngle(Mathf.Atan2(ball.Velocity.z, ball.Velocity.x));

		this.pole = -0.5f * directionNormal + -0.5f * orthogonalDirectionNormal;
		
		Vector3 localPosFromPole = ball.transform.localPosition - (this.pole + transform.localPosition);
		ball.PolarAngle = Mathf.Atan2(localPosFromPole.z, localPosFromPole.x);
		// Arc speed over radius: a speed of 0.05 on a tile of scale 1 gives 0.1 radians per step.
		ball.AngularVelocity = (ball.Velocity.magnitude / (transform.localScale.x * 0.5f));

		// deposit ball in the turn
		if (Mathf.Abs(ballAngle - directionAngle) < 0.001f)
		{
			// At yaw 0, a ball moving along +x leaves moving along -z, and its angle runs
			// backward.
			ball.SavedVelocity = -1.0f * orthogonalDirectionNormal * ball.Velocity.magnitude;
			ball.InTurnableDirection = true;
			ball.AngularVelocity *= -1.0f;
			Scene.AudioManager.Play(AudioManager.SoundType.Turn);
		}
		else if (Mathf.Abs(ballAngle - orthogonalDirectionAngle) < 0.001f)
		{
			// At yaw 0, a ball moving along +z leaves moving along -x.
			ball.SavedVelocity = -1.0f * directionNormal * ball.Velocity.magnitude;
			ball.InTurnableDirection = true;
			Scene.AudioManager.Play(AudioManager.SoundType.Turn);
		}
	}
	
	public override void BallStay(Ball ball)
	{
		base.BallStay(ball);

		if (!ball.InTurnableDirection || !ball.RolledIn)
		{
			return;
		}
		
		ball.Velocity = Vector3.zero;
		ball.PolarAngle += ball.AngularVelocity;
		this.PlaceBallAtPolarCoords(ball);
	}

	public override void BallExit(Ball ball)
	{
		if (ball.InTurnableDirection && ball.RolledIn)
		{
			ball.Velocity = ball.SavedVelocity;
			ball.AngularVelocity = 0.0f;	
		}

		ball.InTurnableDirection = false;
		base.BallExit(ball);
	}

	void PlaceBallAtPolarCoords(Ball ball)
	{
		ball.transform.localPosition = transform.localPosition + this.pole + new Vector3(transform.localScale.x * 0.5f * Mathf.Cos(ball.PolarAngle), ball.transform.localPosition.y, transform.localScale.x * 0.5f * Mathf.Sin(ball.PolarAngle));
	}

	float NormalizeAngle(float angle)
	{
		// Maps angles to the range from just above 0 up to 2π, so 0 becomes 2π and -π/2 becomes
		// 3π/2, which lets directions compare within 0.001.
		angle %= Mathf.PI * 2.0f;
		
		if (angle < 0.001f)
		{
			angle += Mathf.PI * 2.0f;
		}

		return angle;
	}
}
