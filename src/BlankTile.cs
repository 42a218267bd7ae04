/*
 * Marks an empty grid cell that cannot be moved and is never recolored. In photo mode it hides
 * every child renderer except shadow quads and cameras.
 */
using UnityEngine;

public class BlankTile : Tile {

    public override void Initialize(SceneManager scene) {
        base.Initialize(scene);
        IsMovable = false;
        if (Config.PhotoMode) {
            foreach (Transform child in transform) {
                if (child.GetComponent<QuadShadow>() != null || child.GetComponent<Camera>() != null) continue;
                child.renderer.enabled = false;
            }
        }
    }

    public override float GetHeight() {
        throw new UnityException("This should never be called. The Blank tile doesn't have a collider");
    }

    public override char GetChar() {
        return 'z';
    }

    public override void SetShaderColor() {}

}
