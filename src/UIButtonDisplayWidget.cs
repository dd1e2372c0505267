/*
 * Switches a button's look between three optional alpha-controlled roots (disabled, enabled and
 * hover) and fills its text labels. Init scales each root that is present and sets the label text.
 * OnHover stores the selection flag and reapplies the enabled look, so OnButtonEnabled shows the
 * hover root only while that flag is set. OnButtonDisabled ignores the flag and shows just the
 * disabled root.
 */
using UnityEngine;

public class UIButtonDisplayWidget : MonoBehaviour
{
	public UIButtonAlpha	m_disabledRoot;
	public UIButtonAlpha	m_enabledRoot;
	public UIButtonAlpha	m_hoverRoot;
	
	public UILabel			m_label;
	public UILabel			m_labelShadow;
	
	public bool				m_showEnabledOnHover		= true;
	
	private bool			m_isSelected;
	
	public virtual void Init( string buttonText, string buttonTextKey, float scaleRatio )
	{
		if ( m_disabledRoot != null )
		{
			m_disabledRoot.SetButtonScale( scaleRatio );
		}
		if ( m_enabledRoot != null )
		{
			m_enabledRoot.SetButtonScale( scaleRatio );
		}
		if ( m_hoverRoot != null )
		{
			m_hoverRoot.SetButtonScale( scaleRatio );
		}
		 
		if ( m_label != null )
		{
			// A null or empty key means the literal buttonText is used, otherwise the key is
			// looked up through Localization; UIProfileWidget passes empty strings for both, which
			// leaves the label blank.
			string text = ( buttonTextKey == null || buttonTextKey.Length == 0 ) ? buttonText : Localization.instance.Get( buttonTextKey );
			m_label.text = text;
			// The shadow label is written whenever m_label exists, so a widget with a label must
			// also have m_labelShadow assigned.
			m_labelShadow.text = text;
			
			// Selection is reset only when a label is present; a widget without one keeps its
			// previous hover state.
			m_isSelected = false;
		}
	}
	
	public void OnButtonDisabled()
	{
		if ( m_disabledRoot != null )
		{
			m_disabledRoot.SetVisible( true );
		}
		if ( m_enabledRoot != null )
		{
			m_enabledRoot.SetVisible( false );
		}
		if ( m_hoverRoot != null )
		{
			m_hoverRoot.SetVisible( false );
		}
	}
	
	public void OnButtonEnabled()
	{
		if ( m_isSelected == false )
		{
			if ( m_disabledRoot != null )
			{
				m_disabledRoot.SetVisible( false );
			}
			if ( m_enabledRoot != null )
			{
				m_enabledRoot.SetVisible( true );
			}
			if ( m_hoverRoot != null )
			{
				m_hoverRoot.SetVisible( false );
			}
		}
		else
		{
			if ( m_disabledRoot != null )
			{
				m_disabledRoot.SetVisible( false );
			}
			if ( m_enabledRoot != null )
			{
				
				// When m_showEnabledOnHover is false the hover root is shown on its own instead of
				// layered over the enabled root.
				m_enabledRoot.SetVisible( m_showEnabledOnHover );
			}
			if ( m_hoverRoot != null )
			{
				m_hoverRoot.SetVisible( true );
			}
		}
	}
	
	public void OnHover( bool isSelected )
	{
		m_isSelected = isSelected;
		OnButtonEnabled();
	}
}
