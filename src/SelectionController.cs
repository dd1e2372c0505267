/*
 * Extends the navigable menu button with two optional child visuals: a highlight image shown only
 * while the button is selected, and an icon sprite whose name can be changed or hidden. Both
 * children are looked up once in Awake, and if either is absent the calls that use it do nothing.
 */
using UnityEngine;

public class SelectionController : UIButtonController
{
	GameObject m_cursorImg;
	UISprite m_duckIconChecked;

	protected override void Awake()
	{
		base.Awake();
		
		Transform cursorTransform = transform.FindChild("item_box_click");
		if (cursorTransform != null)
		{
			 m_cursorImg = cursorTransform.gameObject;
		    // The highlight starts hidden and is shown again only when SwitchState selects the
		    // button.
		    m_cursorImg.SetActive(false);
		}
		
		cursorTransform = transform.FindChild("item_duck");
		if (cursorTransform != null)
		{
			m_duckIconChecked = cursorTransform.GetComponent<UISprite>();
		}
	}
	
	public override void SwitchState(bool flag)
	{
		base.SwitchState(flag);
		
		if (m_cursorImg)
		{
		    m_cursorImg.SetActive(flag);
		}
	}
   
	public void ChangeIcon(string spriteName)
	{
		if (m_duckIconChecked != null)
		{
			m_duckIconChecked.gameObject.SetActive(true);
			
			// An empty name hides the icon without touching its sprite; any other name shows the
			// icon and assigns that sprite.
			if (spriteName.Equals(string.Empty))
			{
			   	m_duckIconChecked.gameObject.SetActive(false);
			}
			else
			{
				m_duckIconChecked.spriteName = spriteName;
			}
		}
	}
}
