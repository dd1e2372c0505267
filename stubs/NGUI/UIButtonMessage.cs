// Stand-in for NGUI 2's UIButtonMessage: a click sends functionName to the target (or this object), with the button as argument.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public bool includeChildren = false;

	// Public, as UIButtonController calls it directly; it is also what an NGUI click sends.
	public void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName))
			return;

		GameObject receiver = (target != null) ? target : gameObject;
		if (includeChildren)
		{
			foreach (Transform t in receiver.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
