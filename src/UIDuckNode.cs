/*
 * Icon for one duck, made of a photo and a multiplier label. Both stay hidden until SetPhoto
 * assigns a photo material.
 */
using UnityEngine;
using Pinball;

public class UIDuckNode : MonoBehaviour 
{
	public UILabel 			m_multiplier;
	public UITexture		m_duckPhoto;
	
	private void Awake()
	{
		SetChildrenActive(false);
	}
	
	public void SetPhoto( Material photoMaterial )
	{
		if( m_duckPhoto != null ) 
		{
			m_duckPhoto.material = photoMaterial;
			SetChildrenActive( true );
		}
	}

	public void SetMultiplier( int mult )
	{
		if( m_multiplier != null )
		{
			// For example, 3 shows as 3x. Setting it alone does not make the label visible.
			m_multiplier.text = string.Format("{0}x", mult.ToString());
		}
	}
	
	private void SetChildrenActive( bool isActive ) 
	{
		m_duckPhoto.gameObject.SetActive( isActive );
		m_multiplier.gameObject.SetActive( isActive );
	}
}
