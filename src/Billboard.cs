/*
 * Each frame, turns the object to face the main camera.
 */
using UnityEngine;

public class Billboard : MonoBehaviour 
{
	#region billboad effects
	public bool m_isFlipped = false;
	void Update () {

		// Flipped mirrors the camera through the object, so it faces away.
		Vector3 targetPos = m_isFlipped ? transform.position+transform.position-Camera.main.transform.position : Camera.main.transform.position;

		transform.LookAt(targetPos);
	}
	#endregion
}
