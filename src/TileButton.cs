/*
 * A panel slot for one tile kind. AttachTile spawns a tile prefab as the slot's child, and
 * TileSeparated spends stock and spawns a replacement once that child is dragged out. Count drives
 * both the text label and the child's material. Initialize must run before Count is set, because
 * the setter uses scene, the label and the attached tile.
 */
using UnityEngine;

public class TileButton : MonoBehaviour {

    public char TileChar;
    /// <summary>
    /// True from AttachTile until its scale tween ends. It blocks separation and the refund punch.
    /// </summary>
    public bool IsTweening = false;

    private SceneManager scene;
    private Tile tile;
    private TextMesh countMesh;
    private int count = 0;

    public int Count {
        get { return count; }
        set {
            count = value;
            // Clamped to 0 to 100. In Play and TwitterList views the label shows at least two
            // digits, so 7 reads 07 and 100 stays 100. It is drawn at alpha 0.3 for zero and 0.8
            // otherwise, and other views show no label.
            count = Mathf.Clamp(count, 0, 100);

            if (scene.CurrentView == SceneManager.View.Play || scene.CurrentView == SceneManager.View.TwitterList) {
                string text = Count.ToString();
                if (text.Length == 1) {
                    text = "0" + text;
                }
                countMesh.text = text;
                countMesh.color = new Color(1f, 1f, 1f, (count == 0 ? 0.3f : 0.8f));
            }
            else {
                countMesh.text = string.Empty;
            }

            // Refreshes the held tile's material so an empty slot takes the ZeroCount variant.
            tile.SetShaderColor();
        }
    }

    public void Initialize(SceneManager scene, char tileChar, bool winAnim) {
        this.scene = scene;
        TileChar = tileChar;
        if (winAnim) {
            // With the win animation, the first tile appears after 2.4 seconds plus
            // Config.WinAnimationInitialDelay instead of 0.7.
            AttachTile(0.4f, 2.4f + Config.WinAnimationInitialDelay);
        }
        else {
            AttachTile(0.4f, 0.7f);
        }

        countMesh = ((GameObject)Instantiate(Resources.Load("Prefabs/tilebuttoncount"))).GetComponent<TextMesh>();
        countMesh.transform.parent = transform;
        countMesh.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        // On small screens the label sits 0.3 units left. A slot in the row at z 11 lies flat with
        // the label 0.3 units toward lower z, a slot in the column at x 11 has it 0.3 units left,
        // and any other slot has it 1.4 units right.
        if (Config.SmallScreen) {
            countMesh.transform.localPosition = new Vector3(-0.3f, 0.1f, 0);
        }
        else if (Mathf.RoundToInt(transform.localPosition.z) == 11) {
            countMesh.transform.localRotation = Quaternion.Euler(90, 0, 0);
            countMesh.transform.localPosition = new Vector3(0, 0.1f, -0.3f);
        }
        else {
            countMesh.transform.localPosition = Mathf.RoundToInt(transform.localPosition.x) == 11 ?
                new Vector3(-0.3f, 0.1f, 0) :
                new Vector3(1.4f, 0.1f, 0f);
        }
    }

    public void TileSeparated(Tile separatedTile) {
        if (scene.CurrentView == SceneManager.View.Play) {
            // Stock is spent only in Play view; Edit view keeps the count.
            Count--;
        }
        if (Config.SmallScreen) {
            // Undoes the 2 by 2 collider that AttachTile gives panel tiles on small screens, so
            // the tile covers one cell on the grid.
            separatedTile.GetComponent<BoxCollider>().size = new Vector3(1f, separatedTile.GetComponent<BoxCollider>().size.y, 1f);
        }
        AttachTile(0.6f, 0f);
    }

    public void TweenOut() {
        // A slot still growing is destroyed at once.
        if (IsTweening) {
            Destroy(gameObject);
        }
        else {
            iTween.ScaleTo(gameObject, iTween.Hash(
                "x", 0f, "y", 0f, "z", 0f, "time", 0.6f, "easeType", "easeInBack",
                "onComplete", "TweenOutCompleted"));
        }
    }

    private void TweenOutCompleted() {
        Destroy(gameObject);
    }

    public void Hide() {
        // Disables the tile colliders so a hidden slot cannot be picked.
        EnableTileCollider(false);
        iTween.ScaleTo(gameObject, iTween.Hash("x", 0f, "y", 0f, "z", 0f, "time", 0.6f, "easeType", "easeInBack"));
    }

    public void Show() {
        EnableTileCollider(true);
        iTween.ScaleTo(gameObject, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", 0.4f, "easeType", "easeOutBack"));
    }

    private void EnableTileCollider(bool enable) {
        foreach (Transform child in transform) {
            var t = child.GetComponent<Tile>();
            if (t == null) {
                continue;
            }
            t.collider.enabled = enable;
        }
    }

    private void AttachTile(float time, float delay) {
        IsTweening = true;

        var tileObj = (GameObject)Instantiate(Resources.Load("Prefabs/tile_" + TileChar));
        tileObj.transform.parent = transform;
        tileObj.transform.localScale = Vector3.one;
        // On small screens, panel tiles other than 'g' get a collider of 2 by 2 in x and z.
        if (Config.SmallScreen && TileChar != 'g') {
            tileObj.GetComponent<BoxCollider>().size = new Vector3(2, tileObj.GetComponent<BoxCollider>().size.y, 2);
        }
        tileObj.GetComponent<Tile>().Initialize(scene);
        QuadShadow.Create(tileObj, false);

        // The whole slot grows from zero in x and z, and OnTweenComplete clears IsTweening when
        // the tween ends.
        iTween.ScaleFrom(gameObject, iTween.Hash(
            "x", 0f, "z", 0f, "time", time, "delay", delay, "easeType", "easeOutQuad",
            "oncomplete", "OnTweenComplete", "oncompletetarget", gameObject));

        tileObj.transform.localPosition = Vector3.zero;

        // The field tracks the newest tile, which the Count setter refreshes.
        tile = tileObj.GetComponent<Tile>();
        tile.TileButton = this;
        tile.SetShaderColor();
    }

    private void OnTweenComplete() {
        IsTweening = false;
    }
}
