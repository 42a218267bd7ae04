/*
 * Base for every tile, both on the 10 by 10 grid and held in a panel slot, where TileButton is
 * non-null. OnMouseDown records a start point. OnMouseDrag moves grid tiles along the floor,
 * snapped to whole cells and lifted to y 0.25, and OnMouseUp turns the drop into a placement, a
 * swap, a rejection or a return to panel stock. A panel tile pulled more than 0.6 units detaches
 * into the level through SeparateTileFromButton and then follows the grid path. Initialize must
 * run before any mouse event, since it sets Scene and the raycast mask.
 */
using UnityEngine;

public abstract class Tile : MonoBehaviour {

    #region Variables

    protected SceneManager Scene;
    /// <summary>
    /// For a grid tile this is its local position at pick-up; for a panel tile it is the floor
    /// point under the pointer. OnMouseUp uses it to send a swapped or rejected tile back.
    /// </summary>
    private Vector3 originalPosition;
    private Vector3 screenPoint;
    private Vector3 offset;
    private LayerMask layerMask;
    /// <summary>
    /// Set by TweenIn and cleared in TweenInCompleted. While it is set, TweenOut destroys the tile
    /// at once instead of starting a second scale tween.
    /// </summary>
    private bool isTweeningIn = false;
    public bool IsTweeningOut = false;
    /// <summary>
    /// Set once the tile starts shrinking back into the panel, so a repeated off-grid release
    /// cannot refund its stock twice.
    /// </summary>
    private bool isScalingOut = false;
    /// <summary>
    /// Last snapped cell seen while dragging, so the tick sound plays only when the cell changes.
    /// </summary>
    private int lastGridPosX = 0;
    private int lastGridPosZ = 0;

    #endregion

    #region Accessors

    /// <summary>
    /// A grid tile that is not movable cannot be dragged in Play view, and it blocks other tiles
    /// from snapping onto its cell.
    /// </summary>
    public bool IsMovable { get; set; }
    /// <summary>
    /// Non-null while the tile sits in a panel slot; SeparateTileFromButton clears it.
    /// </summary>
    public TileButton TileButton { get; set; }

    public abstract float GetHeight();

    public abstract char GetChar();

    #endregion

    #region MonoBehaviour

    public virtual void Initialize(SceneManager scene) {
        Scene = scene;
        // Single-bit mask for the ColliderPlane layer, so the floor raycast ignores every other
        // collider.
        layerMask = 1 << LayerMask.NameToLayer("ColliderPlane");
    }

    private void OnMouseDown() {
        // No picking while simulating, in the list, tweet box or preview views, or with settings
        // open. OnMouseDrag repeats the same guard.
        if (Scene.Level.IsSimulating || Scene.CurrentView == SceneManager.View.TwitterList ||
            Scene.CurrentView == SceneManager.View.TweetBox || Scene.CurrentView == SceneManager.View.Preview ||
            Scene.SettingsBox.Visible) {
            return;
        }

        // Disabled here and enabled again in OnMouseUp.
        Scene.SetButtonActivation(false);

        if (TileButton == null) {
            originalPosition = transform.localPosition;
        }
        else {
            // Stored as a floor point, so OnMouseDrag can measure how far the panel copy has been
            // pulled.
            originalPosition = MousePositionOnFloor();

            if (Scene.Outline.TutorialMode && TileButton.Count > 0) {
                Scene.Outline.SetStep(1);
            }
        }

        Scene.AudioManager.Play(AudioManager.SoundType.TilePick);
    }

    private void OnMouseDrag() {
        if (Scene.Level.IsSimulating || Scene.CurrentView == SceneManager.View.TwitterList || 
            Scene.CurrentView == SceneManager.View.TweetBox || Scene.CurrentView == SceneManager.View.Preview ||
            Scene.SettingsBox.Visible) {
            return;
        }

        if (TileButton == null) {
            if (Scene.CurrentView == SceneManager.View.Play && !IsMovable) {
                return;
            }

            transform.position = MousePositionOnFloor();

            if (InGridBounds(transform.localPosition)) {
                // Snaps to the nearest cell and lifts the tile, so a local point of (3.4, 0, 6.6)
                // becomes (3, 0.25, 7).
                Vector3 pos = new Vector3(Mathf.Round(transform.localPosition.x), 0.25f, Mathf.Round(transform.localPosition.z));
                Tile tile = GetTileAt(pos);

                // A fixed tile in Play view blocks snapping, so the dragged tile follows the
                // pointer freely over it, still lifted.
                if (Scene.CurrentView == SceneManager.View.Edit || tile == null || tile.IsMovable) {
                    transform.localPosition = pos;
                }
                else {
                    transform.localPosition = new Vector3(transform.localPosition.x, 0.25f, transform.localPosition.z);
                }

                // Both counters hold the snapped cell, so the tick sounds once per new cell and
                // not on every drag event.
                if (Mathf.RoundToInt(pos.x) != lastGridPosX || Mathf.RoundToInt(pos.z) != lastGridPosZ) {
                    Scene.AudioManager.PlayTick();
                }
                lastGridPosX = Mathf.RoundToInt(pos.x);
                lastGridPosZ = Mathf.RoundToInt(pos.z);
            }
        }
        else {
            float dist = Vector3.Distance(originalPosition, MousePositionOnFloor());

            // Separation needs both a pull of more than 0.6 units and stock left. With a count of
            // 0 the copy stays in its slot.
            if (dist > 0.6f && Scene.TilePanel.GetTileButtonCount(GetChar()) > 0) {
                SeparateTileFromButton();
            }
        }
    }

    private void OnMouseUp() {
        if (Scene.CurrentView == SceneManager.View.TweetBox) {
            return;
        }

        Scene.SetButtonActivation(true);

        // Clicking the start tile in Play view works as a press on the Simulate button and does
        // nothing else.
        if (Scene.CurrentView == SceneManager.View.Play && gameObject.GetComponent<StartTile>() != null) {
            Scene.Buttons["Simulate"].GetComponent<Animator>().SetTrigger("Pressed");
            return;
        }

        if (Scene.Level.IsSimulating) {
            return;
        }

        if (Scene.CurrentView == SceneManager.View.TwitterList) {
            Scene.Buttons["Levels"].GetComponent<Animator>().SetTrigger("Pressed");
            return;
        }

        if (Scene.CurrentView == SceneManager.View.Settings) {
            Scene.Buttons["Settings"].GetComponent<Animator>().SetTrigger("Pressed");
            return;
        }

        // Ends the tick sequence that OnMouseDrag drove through PlayTick.
        Scene.AudioManager.ResetTick();

        if (TileButton == null) {
            if (Scene.CurrentView == SceneManager.View.Play && !IsMovable) {
                return;
            }

            if (Scene.CurrentView == SceneManager.View.Edit) {
                Scene.Level.SetSelectedTile(this);
            }
            Scene.Buttons["ToggleLock"].GetComponent<ToggleLockButton>().RefreshState();

            // Looks for another tile on the cell where this one now rests; GetTileAt skips this
            // tile itself.
            Tile tile = GetTileAt(new Vector3(Mathf.Round(transform.localPosition.x), 0,
                                              Mathf.Round(transform.localPosition.z)));

            if (tile != null) {
                // A fixed tile in Play view rejects the drop. A tile that started on the grid
                // slides back over 0.5 seconds, and one from outside the grid is refunded to its
                // slot and shrinks away.
                if (!tile.IsMovable && Scene.CurrentView == SceneManager.View.Play) {
                    if (InGridBounds(originalPosition)) {
                        iTween.MoveTo(gameObject, iTween.Hash(
                            "x", originalPosition.x, "y", 0f, "z", originalPosition.z,
                            "time", 0.5f, "islocal", true));
                        Scene.AudioManager.Play(AudioManager.SoundType.InvalidTilePlace);
                    }
                    else {
                        Scene.TilePanel.IncrementTileButtonCount(GetChar());
                        Scene.Level.RemoveTile(this);
                        iTween.ScaleTo(gameObject, iTween.Hash(
                            "x", 0f, "z", 0f,
                            "time", 0.3f, "easeType", "easeInBack", "oncomplete", "ScaleOutCompleted"));
                        Scene.AudioManager.Play(AudioManager.SoundType.InvalidTilePlace);
                    }
                    
                    if (Scene.Outline.TutorialMode && Scene.Outline.Step == 1) {
                        Scene.Outline.SetStep(0);
                    }
                }
                else if (InGridBounds(originalPosition)) {
                    // Swap: the tile that held the cell moves to where this one started, and this
                    // one drops from 0.25 to the floor.
                    tile.transform.localPosition = originalPosition;
                    transform.localPosition -= new Vector3(0, 0.25f, 0);
                    Scene.AudioManager.Play(AudioManager.SoundType.TilePlace);
                }
                else {
                    // The start point was off the grid, so the occupant goes back to its panel
                    // stock and is destroyed, while this tile settles into the cell.
                    Scene.TilePanel.IncrementTileButtonCount(tile.GetChar());
                    Destroy(tile.gameObject);
                    Scene.Level.RemoveTile(tile);

                    iTween.MoveTo(gameObject, iTween.Hash("y", transform.localPosition.y - 0.25f, "time", 0.3f, "islocal", true));
                    Scene.AudioManager.Play(AudioManager.SoundType.TilePlace);
                }
            }
            else if (!InGridBounds(transform.localPosition)) {
                // In Edit view, a tile dragged off the board from a grid cell leaves a blank tile
                // there, so the level still holds a tile on that cell.
                if (Scene.CurrentView == SceneManager.View.Edit && InGridBounds(originalPosition)) {
                    var blankTileObj = (GameObject)Instantiate(Resources.Load("Prefabs/tile_z"));
                    blankTileObj.transform.parent = GameObject.Find("Level").transform;
                    blankTileObj.transform.localPosition = originalPosition;
                    blankTileObj.GetComponent<Tile>().Initialize(Scene);
                    Scene.Level.AddTile(blankTileObj.GetComponent<Tile>());
                }
                if (Scene.CurrentView == SceneManager.View.Edit) {
                    Scene.Level.SetSelectedTile(null);
                }
                Scene.Buttons["ToggleLock"].GetComponent<ToggleLockButton>().RefreshState();

                // Refunds stock, shrinks the tile to nothing and destroys it in ScaleOutCompleted.
                if (!isScalingOut) {
                    Scene.TilePanel.IncrementTileButtonCount(GetChar());
                    iTween.ScaleTo(gameObject, iTween.Hash(
                        "x", 0f,
                        "z", 0f,
                        "time", 0.3f,
                        "easeType", "easeInBack",
                        "oncomplete", "ScaleOutCompleted"));
                    Scene.Level.RemoveTile(this);
                    Scene.AudioManager.Play(AudioManager.SoundType.TileRemove);
                    isScalingOut = true;
                }
                if (Scene.Outline.TutorialMode) {
                    Scene.Outline.SetStep(0);
                }
            }
            else {
                // Empty cell inside the grid: the tile just settles from 0.25 to 0.
                iTween.MoveTo(gameObject, iTween.Hash("y", 0f, "time", 0.3f, "islocal", true));
                Scene.AudioManager.Play(AudioManager.SoundType.TilePlace);
                if (Scene.Outline.TutorialMode) {
                    Scene.Outline.SetStep(2);
                }
            }
        }
        else if (Scene.Outline.TutorialMode && TileButton.Count > 0) {
            Scene.Outline.SetStep(0);
        }
    }

    /// <summary>
    /// Called by name from the iTween oncomplete entries in OnMouseUp.
    /// </summary>
    private void ScaleOutCompleted() {
        Destroy(gameObject);
    }

    #endregion

    #region Tile Actions

    public virtual void BallEnter(Ball ball) {
    }

    public virtual void BallStay(Ball ball) {
    }

    /// <summary>
    /// Clears the ball's RolledIn flag. BigBounceTile calls this straight after its own entry
    /// handling.
    /// </summary>
    public virtual void BallExit(Ball ball) {
        ball.RolledIn = false;
    }

    public virtual void Reset(System.Collections.Generic.List<Tile> tiles) {
    }

    #endregion

    #region Misc Actions

    public virtual void SetShaderColor() {
        if (Config.PhotoMode) return;
        // Shadow quads and cameras keep their own materials.
        foreach (Transform child in transform) {
            if (child.GetComponent<QuadShadow>() != null || child.GetComponent<Camera>() != null) continue;
            // Grid tiles show the Unlocked variant when IsMovable is true. A panel tile with no
            // stock left takes the ZeroCount variant.
            if (TileButton == null) {
                child.renderer.material = Scene.MaterialStorage.GetTileMaterial(GetChar(),
                                                                                IsMovable ? MaterialStorage.MaterialVariant.Unlocked : MaterialStorage.MaterialVariant.Normal);
            }
            else {
                if (TileButton.Count == 0) {
                    child.renderer.material = Scene.MaterialStorage.GetTileMaterial(GetChar(), MaterialStorage.MaterialVariant.ZeroCount);
                }
                else {
                    child.renderer.material = Scene.MaterialStorage.GetTileMaterial(GetChar(), MaterialStorage.MaterialVariant.Normal);
                }
            }
        }
    }

    /// <summary>
    /// Scales the tile to full size over 0.4 seconds after delay seconds; TweenInCompleted is named
    /// as the callback.
    /// </summary>
    public void TweenIn(float delay) {
        isTweeningIn = true;

        iTween.ScaleTo(gameObject, iTween.Hash(
                "x", 1f, "y", 1f, "z", 1f,
                "isLocal", true, "time", 0.4f,
                "delay", delay, "easeType", "easeOutQuad",
                "onComplete", "TweenInCompleted"));
    }

    public void TweenOut() {
        TweenOut(0f);
    }

    public void TweenOut(float delay) {
        // A tile still growing is destroyed at once rather than getting a scale-out tween on top
        // of the scale-in.
        if (isTweeningIn) {
            Destroy(gameObject);
        }
        else {
            IsTweeningOut = true;
            iTween.ScaleTo(gameObject, iTween.Hash(
                "x", 0f, "y", 0f, "z", 0f,
                "isLocal", true, "time", 0.6f,
                "delay", delay, "easeType", "easeInBack",
                "onComplete", "TweenOutCompleted"));
        }
    }

    private void TweenInCompleted() {
        isTweeningIn = false;
    }

    private void TweenOutCompleted() {
        Destroy(gameObject);
    }

    #endregion

    #region Private Methods

    private static bool InGridBounds(Vector3 position) {
        // Cells run from 0 to 9 on x and z with a half-cell margin, so x 9.5 is inside and 9.6 is
        // outside. The y value is ignored.
        return position.x >= -0.5f && position.x <= 9.5f && position.z >= -0.5f && position.z <= 9.5f;
    }

    private Tile GetTileAt(Vector3 position) {
        // Scans the siblings under the same parent and compares only x and z with
        // Mathf.Approximately. It returns the first match that is another Tile, or null.
        foreach (Transform child in transform.parent) {
            if (Mathf.Approximately(child.localPosition.x, position.x) &&
                Mathf.Approximately(child.localPosition.z, position.z)) {
                var tile = child.gameObject.GetComponent<Tile>();
                if (tile == null || tile == this) {
                    continue;
                }
                return tile;
            }
        }

        return null;
    }

    private Vector3 MousePositionOnFloor() {
        /*Assumes the camera faces the XZ plane*/
        RaycastHit hit;
        // Outside Edit view the pointer is shifted by Config.TouchOffset before the ray is cast.
        var offsetVector = Scene.CurrentView == SceneManager.View.Edit ? Vector3.zero : Config.TouchOffset;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition + offsetVector);

        if (Physics.Raycast(ray, out hit, 1000.0f, layerMask)) {
            return hit.point;
        }
        else {
            // A miss returns the origin, which InGridBounds treats as cell (0, 0).
            return Vector3.zero;
        }
    }

    #endregion

    private void SeparateTileFromButton() {
        // No separation while the slot is still running its scale tween from AttachTile.
        if (TileButton.IsTweening) {
            return;
        }

        // Reparents the tile to Level and resets its scale before TileButton.TileSeparated spends
        // stock and attaches a new copy. Then the tile joins the level with its grid material.
        transform.parent = GameObject.Find("Level").transform;
        transform.position = MousePositionOnFloor();
        transform.localScale = Vector3.one;
        // Tiles placed by the player in Play view are movable; in Edit view they start fixed.
        IsMovable = Scene.CurrentView != SceneManager.View.Edit;
        TileButton.TileSeparated(this);
        TileButton = null;
        SetShaderColor();
        Scene.Level.AddTile(this);
    }

}
