/*
 * Simulates a ball moving over tiles, stepping its own physics in each FixedUpdate. Gravity is
 * added to the velocity and the velocity to the position. A downward ray then rests the ball on
 * the ground, bounces it and sends enter, stay and exit events to tiles. Four horizontal rays
 * bounce it back off taller tiles, and an overlap sphere handles open gaps. Initialize must run
 * before physics, because the physics uses the scene and the layer mask. Tweens pause physics
 * until their oncomplete callback fires, and the outgoing tween destroys the ball.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ball : MonoBehaviour
{
    public const float Radius = 0.28285f;
    public const float InitialHeight = 2.0f;

    /// <summary>
    /// Added to Velocity once per fixed step, so it is a change per step, not per second.
    /// WinAnimation replaces it.
    /// </summary>
    public Vector3 Gravity = new Vector3(0, -4f / 1000f, 0);
    /// <summary>
    /// Share of vertical speed kept, with its sign flipped, when the ball touches ground. 0 kills
    /// the bounce and 1 keeps all of it.
    /// </summary>
    public float VerticalBounce;

    public bool InTurnableDirection { get; set; }
    public bool RolledIn { get; set; }

    public float AngularVelocity { get; set; }
    public float PolarAngle { get; set; }
    public Vector3 Velocity { get; set; }
    public Vector3 SavedVelocity { get; set; }
    public Tile TargetTeleportTile { get; set; }

    private SceneManager scene;
    private LayerMask layerMask;
    /// <summary>
    /// lastTile is the tile under the ball in the previous step, and null while airborne.
    /// lastTouchedTile keeps the last non-null value for the gap check.
    /// </summary>
    private Tile lastTile;
    private Tile lastTouchedTile;

    private bool isTweening;
    private bool winAnimation;

    public void Initialize(SceneManager scene)
    {
        this.scene = scene;

        // Every ray and overlap test below sees only the Default layer.
        this.layerMask = 1 << LayerMask.NameToLayer("Default");

        // Create shadow
        QuadShadow.Create(this.gameObject, true);
    }

    private void FixedUpdate()
    {
        // Don't update physics if ball is tweening
        if (this.isTweening) return;

        UpdatePhysics();

        // The ball counts as fallen once its bottom drops below -1.2 in local space.
        if (this.transform.localPosition.y - Ball.Radius < -1.2f)
        {
            this.scene.Buttons["Simulate"].GetComponent<SimulateButton>().StopSimulation(true, false);
            this.scene.AudioManager.Play(AudioManager.SoundType.Fail);
        }

        if (this.winAnimation)
        {
            // Set by WinAnimation. The win sound plays once, when the ball's bottom first drops
            // below 0.2, and then the flag clears.
            if (transform.localPosition.y - Ball.Radius < 0.2f)
            {
                this.scene.AudioManager.Play(AudioManager.SoundType.Win);
                winAnimation = false;
            }
        }
    }

    private void UpdatePhysics()
    {
        // Velocity is updated first and the position second, both in units per fixed step.
        this.Velocity += this.Gravity;
        this.transform.localPosition += this.Velocity;

        this.HandlePhysics();
    }

    private void HandlePhysics()
    {
        // Check for height position
        RaycastHit hit;
        Tile currentTile = null;

        // Cast ray downwards from within the ball to check height position
        if (Physics.Raycast(this.transform.position, this.transform.TransformDirection(Vector3.down), out hit, Ball.Radius, layerMask))
        {
            // Lifts the ball by Radius minus the hit distance so its bottom sits on the hit point.
            // For example, a hit at 0.2 lifts it by 0.08285.
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + Ball.Radius - hit.distance, this.transform.position.z);
            // For example, a Velocity.y of -0.1 with VerticalBounce 0.5 becomes 0.05.
            this.Velocity = new Vector3(this.Velocity.x, -1f * VerticalBounce * Velocity.y, this.Velocity.z);

            currentTile = hit.collider.gameObject.GetComponent<Tile>();
            if (currentTile != null)
            {
                if (this.lastTile == currentTile)
                {
                    currentTile.BallStay(this);
                }
                else
                {
                    if (this.lastTile != null) lastTile.BallExit(this);

                    // Re-center the ball in the tile if needed
                    Vector3 ballPlane = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
                    // The tile centre shifted half a unit back against horizontal travel. For a
                    // tile at x 3 with the ball moving +x, this gives x 2.5. With no horizontal
                    // velocity the offset is zero.
                    Vector3 tilePlane = currentTile.gameObject.transform.localPosition - new Vector3(Velocity.x, 0, Velocity.z).normalized * 0.5f;
                    if (Vector3.Distance(ballPlane, tilePlane) < 0.19f) RolledIn = true;

                    if (RolledIn)
                    {
                        var bigBounce = currentTile.gameObject.GetComponent<BigBounceTile>();
                        var smallBounce = currentTile.gameObject.GetComponent<SmallBounceTile>();
                        
                        // Only bounce tiles snap the ball onto that point, keeping its height.
                        if (bigBounce != null || smallBounce != null)
                            transform.localPosition = new Vector3(tilePlane.x, transform.localPosition.y, tilePlane.z);
                    }

                    currentTile.BallEnter(this);
                }
            }

        }
        else if (this.lastTile != null)
        {
            lastTile.BallExit(this);
        }

        // Runs before lastTile is updated, using this step's ground tile.
        HandleCollisions(currentTile);
        
        this.lastTile = currentTile;

        if (this.lastTile != null) this.lastTouchedTile = this.lastTile;
    }

    private void HandleCollisions(Tile currentTile)
    {
        // 4 rays for collision detection
        RaycastHit[] hit = new RaycastHit[4];

        bool[] didHit = new bool[4];
        // The index order forward, back, right, left matches the switch cases below.
        didHit[0] = Physics.Raycast(this.transform.position, this.transform.TransformDirection(Vector3.forward), out hit[0], Ball.Radius, layerMask);
        didHit[1] = Physics.Raycast(this.transform.position, this.transform.TransformDirection(Vector3.back), out hit[1], Ball.Radius, layerMask);
        didHit[2] = Physics.Raycast(this.transform.position, this.transform.TransformDirection(Vector3.right), out hit[2], Ball.Radius, layerMask);
        didHit[3] = Physics.Raycast(this.transform.position, this.transform.TransformDirection(Vector3.left), out hit[3], Ball.Radius, layerMask);

        for (int i = 0; i < hit.Length; i++)
        {
            if (didHit[i])
            {
                Tile tile = hit[i].collider.gameObject.GetComponent<Tile>();
                if (tile == null) continue;

                // A tile counts as a wall only if its height is above the ball's bottom plus 0.05.
                // This ignores the floor and slightly lower neighbours.
                if (this.transform.localPosition.y - Ball.Radius + 0.05f >= tile.GetHeight()) continue;

                // A stopped ball takes back SavedVelocity so the reflection has something to
                // reverse.
                if(this.Velocity == Vector3.zero) this.Velocity = this.SavedVelocity;

                // Both horizontal components flip whichever ray hit, so the ball reverses its
                // travel.
                this.Velocity = new Vector3(Velocity.x * -1f, Velocity.y, Velocity.z * -1f);

                // Pushes the ball out by Radius minus distance along world z or x. For example, a
                // forward hit at 0.1 moves z back by 0.18285.
                switch (i)
                {
                    case 0: // Forward rays hit,  push back
                        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - Ball.Radius + hit[i].distance);
                        break;
                    case 1: // Backward rays hit, push forward
                        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z + Ball.Radius - hit[i].distance);
                        break;
                    case 2: // Right rays hit,    push lefts
                        this.transform.position = new Vector3(this.transform.position.x - Ball.Radius + hit[i].distance, this.transform.position.y, this.transform.position.z);
                        break;
                    case 3: // Left rays hit,     push right
                        this.transform.position = new Vector3(this.transform.position.x + Ball.Radius - hit[i].distance, this.transform.position.y, this.transform.position.z);
                        break;
                    default:
                        throw new UnityException("Invalid switch case");
                }

                if (currentTile != null)
                {
                    if (this.Velocity.y < 0.001f) this.RolledIn = true;

                    // The current tile gets BallExit and then BallEnter again. Turn and finish
                    // tiles get only the BallEnter.
                    if (currentTile.gameObject.GetComponent<TurnTile>() == null && currentTile.gameObject.GetComponent<FinishTile>() == null) currentTile.BallExit(this);
                    currentTile.BallEnter(this);
                }

                this.scene.AudioManager.Play(AudioManager.SoundType.Collide);
            }
        }

        // Check for holes
        if (!didHit[0] && !didHit[1] && !didHit[2] && !didHit[3] && currentTile == null)
        {
            Collider[] hitColliders = Physics.OverlapSphere(this.transform.position, Ball.Radius, layerMask);
            foreach (Collider collider in hitColliders)
            {
                Tile tile = collider.gameObject.GetComponent<Tile>();
                // The last tile stood on is skipped.
                if (tile == null || tile == lastTouchedTile) continue;

                // With the ball centre within half a unit of a tile centre on both x and z, only
                // the vertical speed is zeroed for this step.
                if (Mathf.Abs(this.transform.localPosition.x - tile.transform.localPosition.x) < 0.5f)
                {
                    if (Mathf.Abs(this.transform.localPosition.z - tile.transform.localPosition.z) < 0.5f)
                    {
                        this.Velocity = new Vector3(Velocity.x, 0, Velocity.z);
                        continue;
                    }
                }

                //FIND WHERE BALL CAME FROM AND LETS CORRECT EVERYTHING
                //OR CHANGE VELOCITY
                Vector3 lastPosition = new Vector3(this.transform.localPosition.x - this.Velocity.x, this.transform.localPosition.y, this.transform.localPosition.z - this.Velocity.z);
                bool isCloser = Vector3.Distance(this.transform.localPosition, tile.transform.localPosition) < Vector3.Distance(lastPosition, tile.transform.localPosition);

                if (isCloser)
                {
                    this.Velocity = new Vector3(Velocity.x * -1f, Velocity.y, Velocity.z * -1f);
                    this.transform.localPosition += 1.5f * this.Velocity;
                    this.scene.AudioManager.Play(AudioManager.SoundType.Collide);
                }
                else
                {
                    this.Velocity = new Vector3(Velocity.x, 0, Velocity.z);
                }
            }
        }
    }

    public void StandardizeVelocity()
    {
        // Keeps the direction and sets the speed to 0.066 per step.
        this.Velocity = this.Velocity.normalized * 0.066f;
    }
   
    public void TweenIn()
    {
        // Grows from zero to the current scale over 0.3 seconds. Physics stays paused until the
        // TweenInCompleted message.
        iTween.ScaleFrom(this.gameObject, iTween.Hash(
            "x", 0f,
            "y", 0f,
            "z", 0f,
            "time", 0.3f,
            "easeType", "easeOutBack",
            "oncomplete", "TweenInCompleted"
        ));

        this.isTweening = true;
    }

    public void TweenOut()
    {
        this.TweenOut(0.6f, iTween.EaseType.easeInBack);
    }
    
    public void TweenOut(float time, iTween.EaseType easeType)
    {
        iTween.ScaleTo(this.gameObject, iTween.Hash(
            "x", 0f,
            "y", 0f,
            "z", 0f,
            "time", time,
            "easeType", easeType,
            "oncomplete", "TweenOutCompleted"
        ));

        this.isTweening = true;
    }

    public void WinTweenOut()
    {
        StartCoroutine(WinAnimation());
    }

    IEnumerator WinAnimation()
    {
        // Launches upward under lighter gravity, then switches to heavier gravity with a full
        // bounce. After 0.9 seconds more it scales out.
        yield return new WaitForSeconds(Config.WinAnimationInitialDelay);

        this.Velocity += new Vector3(0, 0.09f, 0);
        this.Gravity = new Vector3(0, -2f / 1000f, 0);

        yield return new WaitForSeconds(0.58f);
        winAnimation = true;

        this.Gravity = new Vector3(0, -8f / 1000f, 0);
        this.VerticalBounce = 1f;

        yield return new WaitForSeconds(0.9f);

        this.TweenOut(0.4f, iTween.EaseType.easeInBack);
    }

    private void TweenInCompleted()
    {
        this.isTweening = false;
    }

    private void TweenOutCompleted()
    {
        // Destroying ends the ball. isTweening stays true until then, so physics never resumes.
        UnityEngine.Object.Destroy(this.gameObject);
    }
}
