/*
 * Runs the trophy room. On entry it opens the first trophy page, draws the trophy sets, plays the
 * trophy music and enables the three navigation buttons. The back and page buttons act on focus,
 * so moving onto one switches menus or turns the page by one step. The back key returns to chapter
 * selection.
 */
using UnityEngine;

public class UIMenuTrophyRoom : UIMenuBase
{
	// Public.
	public UITrophyPanel		m_trophyPanel;
	public UITrophySetsPanel	m_trophySetsPanel;
	
	public UIButtonController 	m_goBackToChapter;

	//Buttons
	public UIButtonController	m_goBackward;
	public UIButtonController	m_goForward;
	
	// Unity Methods.
	private void Awake()
	{
	}
	
	// Menu Interface Methods.
	public override void OnEnter( EventArguments args )
	{
		base.OnEnter( args );

		// Entry passes 0 while the page buttons pass -1 and 1.
		m_trophyPanel.ChangePage( 0 );
		m_trophySetsPanel.Draw();
		
		UIMenuController.Instance.PlaySpecialTheme( Pinball.SoundDictionary.ClipType.TROPHY_SCREEN_MUSIC );
		
		m_goBackToChapter.SetEnabled( true, false );
		m_goBackward.SetEnabled( true, false );
		m_goForward.SetEnabled( true, false );
	}
	
	public void OnGoFoward()
	{
		 m_trophyPanel.ChangePage( 1);
	}
	
	public void OnGoBackward()
	{
		m_trophyPanel.ChangePage( -1 );
	}
    
    // Event Callbacks
    public void OnExitScreen()
    {
    	UIMenuController.Instance.SwitchMenu( "chapter_selection", new EventArguments() );
    }
	
	/// <summary>
	/// Focus on any other button does nothing here and does not reach the base handler.
	/// </summary>
	public override void OnButtonFocused( UIButtonController button )
	{
		if ( button == m_goBackToChapter )
		{
			UIMenuController.Instance.SwitchMenu( "chapter_selection", new EventArguments() );
		}
		else if ( button == m_goBackward )
		{
			m_trophyPanel.ChangePage( -1 );
		}
		else if ( button == m_goForward )
		{
			m_trophyPanel.ChangePage( 1 );
		}
	}
	
	// Menu Back Button Delegate.
	public override void OnMenuBackButtonPressed( EventArguments args )
	{
		base.OnMenuBackButtonPressed( args );
		UIMenuController.Instance.SwitchMenu( "chapter_selection", new EventArguments() );
	}
	
    private void OnDuckChanged( GameObject obj )
    {

    }
}
