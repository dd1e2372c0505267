// Stand-in for NGUI 2's UIImageButton: keeps whether the button is enabled.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	[SerializeField] protected bool m_isEnabled = true;

	public bool isEnabled
	{
		get { return m_isEnabled; }
		set { m_isEnabled = value; }
	}
}
