/*
 * Shows or hides the duck sprite found under the child named 3d_duck_model.
 */
using UnityEngine;

public class UIDuckIcon : MonoBase
{
	private UISprite	m_icon;
	
	protected override void Awake()
	{
		base.Awake();
		
		Transform t = transform.FindChild( "3d_duck_model" );
		if ( t != null )
		{
			m_icon = t.GetComponent<UISprite>();
		}
	}
	
	public void ChangeIcon( string sprite_name )
	{
		if ( m_icon != null )
		{
			m_icon.gameObject.SetActive( true );
			
			// An empty name hides the sprite and leaves its previous sprite name in place.
			if ( sprite_name.Equals( string.Empty ) )
			{
				m_icon.gameObject.SetActive( false );
			}
			else
			{
				m_icon.spriteName = sprite_name;
			}
		}
	}
}
