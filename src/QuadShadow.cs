/*
 * Keeps a flat shadow under a parent object at a fixed height, shrinking it as the parent rises,
 * and Create attaches one from a tile or ball prefab.
 */
using UnityEngine;
 
public class QuadShadow : MonoBehaviour {

	public const float ShadowHeight = -1.2f;
	public bool BallShadow { get; set; }
	
	void Start()
	{
		// Setting the colour on the shared material recolours every object that uses this
		// material, not just this shadow.
		renderer.sharedMaterial.SetColor("_Color", Config.GetColor(Config.Colors.Dark1));
	}
	
	void LateUpdate()
	{
		// LateUpdate runs after the parent has moved this frame, so the shadow follows its current
		// x and z.
		transform.position = new Vector3(transform.parent.position.x, ShadowHeight, transform.parent.position.z);
		
		// Scale is 1 minus the parent's height, clamped to 0–1: a parent at y=0.4 gives 0.6, and
		// at y=1 or above the shadow vanishes.
		float scale = 1-transform.parent.position.y;
		scale = Mathf.Clamp(scale, 0, 1);
		// Below the shadow plane the clamp alone would give full size (y=-1.3 gives 2.3, clamped
		// to 1), so the scale is forced to zero instead.
		if(transform.parent.position.y < ShadowHeight)
			scale = 0;
		transform.localScale = new Vector3(scale, scale, 1);
	}
	
	public static void Create(GameObject shadowObject, bool ballShadow)
	{
		QuadShadow shadow;
		if(ballShadow == false)
		{
			shadow = ((GameObject)Instantiate(Resources.Load(
				"Prefabs/tileshadow"))).GetComponent<QuadShadow>();
		}
		else
		{
			shadow = ((GameObject)Instantiate(Resources.Load(
				"Prefabs/ballshadow"))).GetComponent<QuadShadow>();
		}
		shadow.transform.parent = shadowObject.transform;
		
		shadow.BallShadow = ballShadow;
	}
}
