// Stand-in for the HeadLookController of Unity's "Head Look Controller" example: keeps the three fields DuckAnimator sets; moves no bones.
using UnityEngine;

public class HeadLookController : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float effect = 1.0f;
	public bool overrideAnimation = false;
}
