/*
 * Runs the chapter selection menu. On entry it loads save data, sets each chapter node's lock
 * state and enables the brace. Each frame it redraws the menu brace from the ducks the shared
 * brace marks for redraw. Focusing a chapter node updates the info panel, while focusing the
 * trophy button switches to the trophy room. Picking an unlocked chapter stores its ID and shows
 * the loading panel, whose OnLoadingPanelDown callback saves the choice and starts the level.
 */
using System.Collections.Generic;
using UnityEngine;
using Pinball;

public class UIMenuChapterSelection : UIMenuBase
{
	// Private.
	private int					m_goToChapter		= -1;
	private UIChapterInfoPanel	m_chapterInfoPanel;
	
	// Public.
	public List< UIChapterNode >m_levelNodes		= new List< UIChapterNode >();
	public UIDialogBase			m_lockedDialog;
	public UIButtonController	m_goToTrophyRoom;
	/// <summary>
	/// Private and not set in this class, so it stays 0; the node setup, info panel, save and level
	/// lookup all use that value.
	/// </summary>
	private int					m_levelID;

	public UIBrace				m_brace;
	public Transform			m_loadingPanel;
	
	private void Awake()
	{
		m_chapterInfoPanel = GetComponentInChildren<UIChapterInfoPanel>();
	}
	
	// Unity Methods.
	private void Update()
	{
		List<Duck> duckList = UIMenuBraceController.Instance.m_brace.GetDuckUIRedrawList();
		if ( duckList != null )
		{
			// A non-null list means the shared brace has duck changes, and the menu's brace is
			// fully reset from it.
			m_brace.Redraw( duckList, Brace.ChangeType.RESET );
		}
	}
	
	public override void OnEnter(EventArguments args)
	{
		LoadSaveData();
		InitLevelNodes();
		UpdateBrace();
		
		UIMenuController.Instance.FadeOutSpecialTheme();
		
		// By default it may be disabled.
		m_goToTrophyRoom.SetEnabled( true, false );
		
		base.OnEnter( args );
	}
	
	private void LoadSaveData()
	{
		// IsEnabled is set just before it is read, so LoadOnce is reached whenever the setter
		// keeps the value.
		Singleton<SaveLoadManager>.Instance.IsEnabled = true;
		
		if ( Singleton<SaveLoadManager>.Instance.IsEnabled )
		{
			Singleton<SaveLoadManager>.Instance.LoadOnce();
		}
	}

	private void InitLevelNodes()
	{
		for ( int i = 0; i < m_levelNodes.Count; ++i )
		{
			m_levelNodes[i].InitLevelInformation( m_levelID );
		}
	}
	
	// Button focused delegate.
	public override void OnButtonFocused( UIButtonController button )
	{
		// The trophy button acts on focus, not on press, so moving focus onto it leaves the menu.
		if ( button != m_goToTrophyRoom )
		{
			base.OnButtonFocused( button );
			
			// Set info panel info.
			int chapterID = button.transform.GetComponent< UIChapterNode >().m_chapterID;
		
			m_chapterInfoPanel.SetChapterInfo( m_levelID, chapterID );
		}
		else
		{
			ButtonArguments buttonArg = new ButtonArguments();
			buttonArg.m_buttonName = "Down";
			UIMenuController.Instance.SwitchMenu( "trophy_room", new EventArguments() );
		}
	}
	
	// Menu Back Button Delegate.
	public override void OnMenuBackButtonPressed(EventArguments args)
	{
		base.OnMenuBackButtonPressed(args);
		UIMenuController.Instance.SwitchMenu( "save_game", new EventArguments() );
	}
	
	// Private functions.
	private void OnChapterSelected( GameObject obj )
	{
		int chapterID				= obj.transform.GetComponent< UIChapterNode >().m_chapterID;
		// Lock state here comes from the profile's current level progress, while node setup reads
		// the progress of m_levelID.
		PlayerChapterProgress chapterProgress = Singleton<SaveLoadManager>.Instance.CurrentProfile.CurrentLevelProgress.GetChapterProgressByID( chapterID );
		
		//This is the check to see if its avaliable for now
		if( chapterProgress.IsLocked )
		{
			MonoSingleton<UIDialogController>.Instance.ShowMessageDialog( m_lockedDialog, new EventArguments(), true );
		}
		else
		{
			// The chapter is loaded only after the loading panel finishes and calls
			// OnLoadingPanelDown.
			m_goToChapter = chapterID;
			UIMenuController.Instance.FadeOutMainMusic();
			
			m_loadingPanel.gameObject.SetActive( true );
		}
	}
	
	public void OnLoadingPanelDown()
	{
		// Got to the Level!
		GoToChapter( m_goToChapter );
	}
	
	public void UpdateBrace()
	{
		if( m_brace != null )
		{	
			UIMenuBraceController.Instance.SetEnabled( true );
			UIMenuBraceController.Instance.m_brace.InitDucks();
		}
	}
	
	private void GoToChapter( int chapterID )
	{
		Singleton<SaveLoadManager>.Instance.CurrentProfile.m_currentLevelIndex   = m_levelID;
		Singleton<SaveLoadManager>.Instance.CurrentProfile.m_currentChapterID    = chapterID;
		// Saved before the scene changes so the chosen level and chapter persist.
		Singleton<SaveLoadManager>.Instance.Save();
		
		// Recording the current scene makes UIMenuInit open chapter selection rather than the
		// splash screen on return.
		Singleton<ApplicationManager>.Instance.PreviousSceneName = Application.loadedLevelName;
		Singleton<ApplicationManager>.Instance.StartLevelWithChapter( Singleton<EntityDefine>.Instance.GetLevelByID( m_levelID ).LevelName, chapterID );
	}
}
