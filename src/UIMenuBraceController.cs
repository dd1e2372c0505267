/*
 * Singleton that turns the menu's brace and duck photo booth on or off together.
 */
using UnityEngine;

public class UIMenuBraceController : MonoSingleton<UIMenuBraceController>
{	    
	public Pinball.Brace m_brace;
	public DuckPhotoBooth m_photoBooth;

	// Methods
	public void SetEnabled( bool isEnabled )
	{
		m_brace.gameObject.SetActive( isEnabled );
		m_photoBooth.gameObject.SetActive( isEnabled );
	}
}
