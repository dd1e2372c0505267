using UnityEngine;

/* 
   This is used to mark which sprite or objective widget is for UI state controller to operate.
*/

public class UIStateMarker : MonoBehaviour {
    // Public member
    public  Color m_switchingColor1;
    public  Color m_switchingColor2;
    public  Vector3 m_originalPosition;
	// Use this for initialization
	void Awake () {
	
	}
}
