/*
 * Plays the startup sequence. On Google TV it goes straight to the title; otherwise it shows the
 * logo, then the controller screen, then the title. The Finish and Start steps are not called
 * within this class; each advances the sequence when invoked from outside it. FinishTitleBanner
 * runs the application's deferred setup and FinishTitle opens m_firstMenu.
 */
using UnityEngine;

public class UISplashScreen : UIMenuBase
{
	public string m_firstMenu;
	
	public Transform m_eaLogo = null;
	public Transform m_controller = null;
	public Transform m_title = null;

	public override void OnEnter(EventArguments args)
	{
		if ( Singleton<ApplicationManager>.Instance.IsGoogleTV )
		{
			OnscreenConsole.Log( "Title Screens for GOOGLE TV");
			StartTitleScreen();
		}
		else
		{
			// Only the logo is turned on here; FinishEALogo and FinishController then move the
			// sequence on.
			m_eaLogo.gameObject.SetActive( true );
		}
	}
	
	// -- for splash screens --
	private void FinishEALogo()
	{
		m_eaLogo.gameObject.SetActive( false );
		m_controller.gameObject.SetActive( true );
	}

	private void FinishController()
	{
		m_controller.gameObject.SetActive( false );
		StartTitleScreen();
	}
	
	private void StartTitleScreen()
	{
		m_title.gameObject.SetActive( true );
		MonoSingleton<UIMenuController>.Instance.PlayMusic( Pinball.SoundDictionary.ClipType.TITLE_SCREEN_EFFECT );
	}
	
	private void StartTitlePanel()
	{
		MonoSingleton<UIMenuController>.Instance.PlayMusic( Pinball.SoundDictionary.ClipType.MENU_THEME_MUSIC );
	}
	
	private void FinishTitleBanner()
	{
		// Deferred application setup runs when the title banner finishes, before FinishTitle opens
		// the first menu.
		Singleton<ApplicationManager>.Instance.DeferedInit();
	}

	private void FinishTitle()
	{
		UIMenuController.Instance.SwitchMenu( m_firstMenu, new EventArguments() );
	}
}
