/*
 * Base class for the round UI buttons. It stores the scene on Initialize and represents shown or
 * hidden only as the Button's interactable flag, which IsVisible reads back.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundButton : MonoBehaviour 
{
	protected SceneManager scene;

	public virtual void Initialize(SceneManager scene, bool startVisible)
    {
		this.scene = scene;
	}

	public void Show()
    {
        this.gameObject.GetComponent<Button>().interactable = true;
    }

	public void Hide()
    {
        this.gameObject.GetComponent<Button>().interactable = false;
    }

	public bool IsVisible()
    {
		return this.gameObject.GetComponent<Button>().interactable;
	}
}
