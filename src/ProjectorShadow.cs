/*
 * Each frame, points this object downward and keeps it one unit above its parent.
 */
using UnityEngine;
 
public class ProjectorShadow : MonoBehaviour {
 
	void Update()
	{

		transform.rotation = Quaternion.Euler(90, 0, 0);
		transform.position = transform.parent.position + new Vector3(0,1,0);
	}
}
