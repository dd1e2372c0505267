// Stand-in for NGUI 2's UIPanel: keeps the alpha (0..1) of the widgets under it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] protected float m_alpha = 1.0f;

	public float alpha
	{
		get { return m_alpha; }
		set { m_alpha = Mathf.Clamp(value, 0.0f, 1.0f); }
	}
}
