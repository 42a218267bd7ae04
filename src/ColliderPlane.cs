/*
 * Handles a mouse release on a background collider. In the Twitter list or settings view it fires
 * that header button's "Pressed" trigger; in any other view it clears the level's selected tile.
 */
using UnityEngine;

public class ColliderPlane : MonoBehaviour
{
	private SceneManager scene;

	public void Initialize(SceneManager scene)
    {
        this.scene = scene;
    }

	void OnMouseUp()
    {
		if (this.scene.CurrentView == SceneManager.View.TwitterList)
        {
			this.scene.Buttons["Levels"].GetComponent<Animator>().SetTrigger("Pressed");
        }
        else if (this.scene.CurrentView == SceneManager.View.Settings)
        {
			this.scene.Buttons["Settings"].GetComponent<Animator>().SetTrigger("Pressed");
        }
        else
        {
            this.scene.Level.SetSelectedTile(null);
        }
	}
}
