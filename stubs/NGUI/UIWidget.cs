// Stand-in for NGUI 2's UIWidget: keeps its colour (alpha is the colour's a), material and pivot; draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color m_color = Color.white;
	[SerializeField] protected Material m_material;
	[SerializeField] protected Pivot m_pivot = Pivot.Center;

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public float alpha
	{
		get { return m_color.a; }
		set { m_color = new Color(m_color.r, m_color.g, m_color.b, value); }
	}

	public Material material
	{
		get { return m_material; }
		set { m_material = value; }
	}

	public Pivot pivot
	{
		get { return m_pivot; }
		set { m_pivot = value; }
	}
}
