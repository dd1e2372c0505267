// Stand-in for NGUI 2's UILabel: keeps its text (null is kept as "", as NGUI does).
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] protected string m_text = "";

	public string text
	{
		get { return m_text; }
		set { m_text = value ?? ""; }
	}
}
