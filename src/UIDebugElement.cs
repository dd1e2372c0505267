/*
 * Hides its GameObject on wake in anything but a development build.
 */
using UnityEngine;

public class UIDebugElement : MonoBehaviour
{
	private void Awake()
	{
		if( !Debug.isDebugBuild )
		{
			gameObject.SetActive( false );
		}
	}
}
