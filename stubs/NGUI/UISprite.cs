// Stand-in for NGUI 2's UISprite: keeps its sprite name and its fill amount (0..1).
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] protected string m_spriteName;
	[SerializeField] protected float m_fillAmount = 1.0f;

	public string spriteName
	{
		get { return m_spriteName; }
		set { m_spriteName = value; }
	}

	public float fillAmount
	{
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp(value, 0.0f, 1.0f); }
	}
}
