using UnityEngine;
using System;

/*************************************
 *   Non Affected Joints
 *  Restrict the wobbling of certain joints
 *  toward segment's movement
 *************************************/[System.Serializable]
public class NonAffectedJoints {
	public string 		jointName;	// name of joint
	
	public float		effect;		// weight to wobbling (0: no effect, 1:normal effect)
	
	/// <summary>
	/// Found from jointName at runtime. Unity does not serialize it because it is internal.
	/// </summary>
	internal Transform 	joint;
}
