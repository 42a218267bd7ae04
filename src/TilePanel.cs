/*
 * Builds and tracks the panel of tile slots. Add creates a slot from a prefab, places it from a
 * per-kind table chosen by screen size, and sets its starting stock from the level string. Tile
 * calls IncrementTileButtonCount and GetTileButtonCount to refund and check stock, while Hide,
 * Show and Clear pass through to every slot. Initialize must run first, since it creates the list
 * and stores the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TilePanel : MonoBehaviour {

    List<TileButton> tileButtons;

    private SceneManager scene;

    public void Initialize(SceneManager scene) {
        this.scene = scene;
        tileButtons = new List<TileButton>();
    }

    public void Add(char tileChar, int i, string levelString, bool winAnim) {
        var buttonObj = (GameObject)Instantiate(Resources.Load("Prefabs/tilebutton"));
        buttonObj.transform.parent = transform;
        buttonObj.transform.localScale = Vector3.one;

        int count = 0;

        // In Edit view stock is 100. In Play view it is the number of uppercase copies of this
        // kind in the level string; for tileChar 'a', "aAbA" gives 2.
        if (scene.CurrentView == SceneManager.View.Edit) {
            count = 100;
        }
        else {
            foreach (var c in levelString) {
                if (char.IsUpper(c) && c == char.ToUpper(tileChar)) {
                    count++;
                }
            }
        }

        buttonObj.transform.localPosition = Config.SmallScreen ? SmallScreenPositions(tileChar) : LargeScreenPositions(tileChar);
        TileButton b = buttonObj.GetComponent<TileButton>();
        b.Initialize(scene, tileChar, winAnim);
        // Count is set after Initialize, because its setter needs the slot's label and attached
        // tile.
        b.Count = count;

        tileButtons.Add(b);
    }

    /// <summary>
    /// Fixed slot cells beside the 10 by 10 grid. Most kinds sit in the columns at x 11 and 12, and
    /// the rest in the rows at z 11 and 12. A kind not listed lands at the origin.
    /// </summary>
    private Vector3 LargeScreenPositions(char tileChar) {
        Vector3 result = Vector3.zero;
        switch (tileChar) {
            case 'a':
                result = new Vector3(11f, 0f, 2f);
                break;
            case 'e':
                result = new Vector3(11f, 0f, 4f);
                break;
            case 'f':
                result = new Vector3(11f, 0f, 3f);
                break;
            case 'c':
                result = new Vector3(12f, 0f, 4f);
                break;
            case 'd':
                result = new Vector3(12f, 0f, 3f);
                break;
            case 'b':
                result = new Vector3(11f, 0f, 5f);
                break;
            case 'm':
                result = new Vector3(12f, 0f, 5f);
                break;
            case 'h':
                result = new Vector3(7f, 0f, 11f);
                break;
            case 'g':
                result = new Vector3(9f, 0f, 11f);
                break;
            case 'l':
                result = new Vector3(12f, 0f, 6f);
                break;
            case 'k':
                result = new Vector3(11f, 0f, 6f);
                break;
            case 'i':
                result = new Vector3(11f, 0f, 7f);
                break;
            case 'n':
                result = new Vector3(12f, 0f, 7f);
                break;
            case 'j':
                result = new Vector3(11f, 0f, 8f);
                break;
            case '!':
                result = new Vector3(2f, 0f, 11f);
                break;
            case '{':
                result = new Vector3(4f, 0f, 11f);
                break;
            case ']':
                result = new Vector3(5f, 0f, 11f);
                break;
            case '}':
                result = new Vector3(5f, 0f, 12f);
                break;
            case '[':
                result = new Vector3(4f, 0f, 12f);
                break;
        }
        return result;
    }

    /// <summary>
    /// Small-screen layout. Above an aspect ratio of 1.51 many entries shift two cells, so 'a'
    /// moves from (11, 0, 2) to (11, 0, 0), while some kinds take a different cell outright. A kind
    /// not listed lands at the origin.
    /// </summary>
    private Vector3 SmallScreenPositions(char tileChar) {
        Vector3 result = Vector3.zero;
        switch (tileChar) {
            case 'a':
                result = new Vector3(11f, 0f, 2f);
                if (Config.AspectRatio > 1.51f) {
                    result += new Vector3(0, 0, -2);
                }
                break;
            case 'e':
                result = new Vector3(11f, 0f, 6f);
                if (Config.AspectRatio > 1.51f) {
                    result += new Vector3(0, 0, -2);
                }
                break;
            case 'f':
                result = new Vector3(11f, 0f, 4f);
                if (Config.AspectRatio > 1.51f) {
                    result += new Vector3(0, 0, -2);
                }
                break;
            case 'c':
                result = new Vector3(13f, 0f, 6f);
                if (Config.AspectRatio > 1.51f) {
                    result += new Vector3(0, 0, -2);
                }
                break;
            case 'd':
                result = new Vector3(13f, 0f, 4f);
                if (Config.AspectRatio > 1.51f) {
                    result += new Vector3(0, 0, -2);
                }
                break;
            case 'b':
                result = new Vector3(11f, 0f, 8f);
                if (Config.AspectRatio > 1.51f) {
                    result += new Vector3(0, 0, -2);
                }
                break;
            case 'm':
                result = new Vector3(13f, 0f, 8f);
                if (Config.AspectRatio > 1.51f) {
                    result += new Vector3(0, 0, -2);
                }
                break;
            case 'h':
                result = new Vector3(8f, 0f, 11f);
                if (Config.AspectRatio > 1.51f) {
                    result += new Vector3(-2, 0, 0);
                }
                break;
            case 'g':
                // 'g', 'l' and 'k' choose between two fixed cells by aspect ratio. For example,
                // 'l' uses (11, 0, 8) above 1.51 and (4, 0, 11) otherwise.
                result = Config.AspectRatio > 1.51f ? new Vector3(8f, 0f, 11f) : new Vector3(8f, 0f, 13f);
                break;
            case 'l':
                result = Config.AspectRatio > 1.51f ? new Vector3(11f, 0f, 8f) : new Vector3(4f, 0f, 11f);
                break;
            case 'k':
                result = Config.AspectRatio > 1.51f ? new Vector3(13f, 0f, 8f) : new Vector3(6f, 0f, 11f);
                break;
            case 'i':
                // 'i', 'n' and 'j' keep one cell whatever the aspect ratio.
                result = new Vector3(11f, 0f, 10f);
                break;
            case 'n':
                result = new Vector3(13f, 0f, 10f);
                break;
            case 'j':
                result = new Vector3(10f, 0f, 11f);
                break;
            case '!':
                result = new Vector3(2f, 0f, 11f);
                if (Config.AspectRatio > 1.51f) {
                    result += new Vector3(-2, 0f, 0);
                }
                break;
            case '{':
                // For '{', ']', '}' and '[', a wide screen replaces the cell entirely, so '{'
                // moves from (8, 0, 15) to (2, 0, 11).
                result = new Vector3(8f, 0f, 15f);
                if (Config.AspectRatio > 1.51f) {
                    result = new Vector3(2, 0, 11);
                }
                break;
            case ']':
                result = new Vector3(6f, 0f, 13f);
                if (Config.AspectRatio > 1.51f) {
                    result = new Vector3(4, 0, 11);
                }
                break;
            case '}':
                result = new Vector3(6f, 0f, 15f);
                if (Config.AspectRatio > 1.51f) {
                    result = new Vector3(4, 0, 13);
                }
                break;
            case '[':
                result = new Vector3(4f, 0f, 13f);
                if (Config.AspectRatio > 1.51f) {
                    result = new Vector3(2, 0, 13);
                }
                break;
        }
        return result;
    }

    public void Clear() {
        // The list is emptied first, then every child slot shrinks and destroys itself. Each child
        // must carry a TileButton.
        tileButtons.Clear();
        foreach (Transform child in transform) {
            child.GetComponent<TileButton>().TweenOut();
        }
    }

    public void Hide() {
        foreach (var tileButton in tileButtons) {
            tileButton.Hide();
        }
    }

    public void Show() {
        foreach (var tileButton in tileButtons) {
            tileButton.Show();
        }
    }

    public void IncrementTileButtonCount(char tileChar) {
        // 'z' is the blank tile, which has no slot and no stock.
        if (tileChar == 'z') {
            return;
        }

        TileButton tileButton = null;
        // The last slot with a matching char wins. The char must have a slot, or the Count access
        // below throws.
        foreach (var b in tileButtons) {
            if (b.TileChar == tileChar) {
                tileButton = b;
            }
        }
        tileButton.Count++;

        GameObject tile = null;
        // The first child carrying a Tile is the slot's current tile and gets the punch.
        foreach (Transform child in tileButton.transform) {
            if (child.GetComponent<Tile>() != null) {
                tile = child.gameObject;
                break;
            }
        }

        // No punch while the slot is still scaling in from AttachTile.
        if (!tileButton.IsTweening) {
            iTween.PunchScale(tile, new Vector3(0.9f, 0.9f, 0.9f), 1f);
        }
    }

    public int GetTileButtonCount(char tileChar) {
        // Returns the first matching slot's stock. A char with no slot ends in a
        // NullReferenceException.
        foreach (TileButton b in tileButtons) {
            if (b.TileChar == tileChar) {
                return b.Count;
            }
        }

        throw new System.NullReferenceException();
    }
}
