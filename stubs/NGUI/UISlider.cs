// Stand-in for NGUI 2's UISlider: keeps its value (0..1) and its foreground bar.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public Transform foreground;

	[SerializeField] protected float m_sliderValue = 1.0f;

	public float sliderValue
	{
		get { return m_sliderValue; }
		set { m_sliderValue = Mathf.Clamp(value, 0.0f, 1.0f); }
	}
}
