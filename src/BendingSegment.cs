using UnityEngine;

/*************************************
 *   Bending Segment
 *  Defines one wobbling segment between the transforms
 *  specified by 
 *      firstTransformName & lastTransformName
 *  The generated components
 *     firstTransform, lastTransform
 *     chainLength
 *     origRotations
 *  are necessary for execution
 *************************************/
[System.Serializable]
public class BendingSegment {
	/// <summary>
	/// These names pick the root and tip bones; firstTransform and lastTransform are resolved from
	/// them.
	/// </summary>
	public string firstTransformName;
	public string lastTransformName;
	public float bendingMultiplier=.6f;
	public float maxAngleDifference=30;
	public float maxBendingAngle=80;
	public float thresholdAngleDifference;
	public float responsiveness=5;
	// datastructs internal to script, don't access or change!
	internal float	angleH;			// current horizontal bend angle
	internal float 	angleV;			// current vertical bend angle
	internal Vector3 dirUp;			// dir upwards in last update
	internal Vector3 referenceLookDir; // last update's dir root->tip
	internal Vector3 referenceUpDir;	// last update's dir left->right
	
	/// <summary>
	/// Filled in at setup together with origRotations. The header says both are needed before the
	/// segment can run.
	/// </summary>
	internal int 	 chainLength;
	internal Quaternion[] origRotations;// default rotations of the bones
	
	internal Transform firstTransform;	// bone at root of segment
	internal Transform lastTransform;	// bone at tip of segment
}
