// Stand-in for NGUI 2's TweenRotation: tweens the local rotation between two sets of euler angles (lerped as angles).
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Vector3 euler = Vector3.Lerp(from, to, factor);
		transform.localRotation = Quaternion.Euler(euler.x, euler.y, euler.z);
	}
}
