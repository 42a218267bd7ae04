/*
 * Launches a ball upward when it enters and pops the tile's children up 0.3 units. Update then
 * lowers them by 0.007 each frame, clamped at 0, so the drop back takes about 43 frames.
 */
using UnityEngine;

public class BigBounceTile : Tile {

    #region Variables

    private const float ImpulseMagnitude = 0.092f;
    private const float DisplacementHeight = 0.3f;
    private const float DescentSpeed = 0.007f;
    private float currentHeight = 0f;

    #endregion

    void Update() {
        foreach (Transform child in transform) {
            child.localPosition = new Vector3(0, currentHeight, 0);
        }
        currentHeight -= DescentSpeed;
        currentHeight = Mathf.Clamp(currentHeight, 0f, DisplacementHeight);
    }

    public override float GetHeight() {
        return 0.1f;
    }

    public override char GetChar() {
        return 'm';
    }

    public override void BallEnter(Ball ball) {
        base.BallEnter(ball);
        // Velocity is standardized before the 0.092 upward impulse is added. BallExit runs at
        // once, so the ball's RolledIn is cleared in the same call.
        ball.StandardizeVelocity();
        ball.Velocity += Vector3.up * ImpulseMagnitude;
        Scene.AudioManager.Play(AudioManager.SoundType.BigBounce);
        base.BallExit(ball);
        // Update writes this height to the children before lowering it, so the first frame after
        // entry shows the full 0.3.
        currentHeight = DisplacementHeight;
    }
}
