/*
 * Runs the save-slot menu. Each profile button draws its slot's profile, and a manage mode swaps
 * the manage and about buttons for per-slot delete buttons and a cancel button. Button callbacks
 * install a handler in a SimpleStateMachine rather than changing the layout directly. Update ticks
 * that machine with real elapsed time. Deleting shows a confirmation dialog and waits, tick by
 * tick, until no dialog remains before resetting the slot and redrawing.
 */
using UnityEngine;
using Pinball;
using System.Collections.Generic;
using Utility;

public class UIMenuMain : UIMenuBase
{
	public List< UIButtonController >  m_profileButtons = new List< UIButtonController >();
	public List< UIButtonController >  m_deleteButtons = new List< UIButtonController >();
	public UIWidget m_chooseFileTip;
	public UIWidget m_chooseFileToDeleteTip;
	public UIButtonController m_manageButton;
	public UIButtonController m_manageCancelButton;
	public UIButtonController m_aboutButton;
	
	public UIDialogConfirm m_deleteConfirmDialog;
	public UIDialogLegal m_legalStuffDialog;
	
	/// <summary>
	/// Slot chosen for deletion; -1 when none is pending.
	/// </summary>
	private int m_deleteIndex;
	
	//State Machine
	private SimpleStateMachine	m_stateMachine;
	/// <summary>
	/// Realtime of the previous tick, so the state machine advances by real seconds.
	/// </summary>
	private float 				m_lastTime;
	
	public override void OnEnter( EventArguments args )
	{
		base.OnEnter( args );
		LoadSaveData();
		SetupSlotButtons();
		DisableDeleteButtons();
		HighlightActiveSlotButton();
		
		
		
		m_deleteIndex = -1;
		// Recreated on each entry, dropping any state left from an earlier visit.
		m_stateMachine = new SimpleStateMachine( null );
		m_stateMachine.SetState( null );
		m_lastTime = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		if ( m_stateMachine != null )
		{
			m_stateMachine.Update( Time.realtimeSinceStartup - m_lastTime );
			m_lastTime = Time.realtimeSinceStartup;
		}
	}
	
	private void UpdateEnableDeleteButtons( float stateTime )
	{
		// The work runs when the state time is zero, then the handler clears itself.
		if ( stateTime == 0.0f )
		{
			EnableDeleteButtons();
			m_stateMachine.SetState( null );
		}
	}
	
	private void UpdateCancelDelete( float stateTime )
	{
		if ( stateTime == 0.0f )
		{
			DisableDeleteButtons();
			HighlightActiveSlotButton();
			m_stateMachine.SetState( null );
		}
	}
	
	private void UpdateDelete( float stateTime )
	{
		if ( stateTime == 0.0f )
		{
			DisableDeleteButtons();
			ShowButton( m_manageCancelButton, false );
			MonoSingleton<UIDialogController>.Instance.ShowMessageDialog( m_deleteConfirmDialog, new EventArguments(), true );
			
		}
		// Checked every tick, so the handler waits until the confirm dialog closes; OK resets the
		// chosen slot and saves, any other answer leaves the slot as it was.
		if ( MonoSingleton<UIDialogController>.Instance.NoDialogsOnScreen() )
		{
			if ( MonoSingleton<UIDialogController>.Instance.DialogResponseOK )
			{
				Singleton<SaveLoadManager>.Instance.ResetPlayerProfile( m_deleteIndex );
				Singleton<SaveLoadManager>.Instance.Save();
				m_deleteIndex = -1;
			}
			// Slot buttons are redrawn either way so a cleared slot shows as empty.
			SetupSlotButtons();
			HighlightActiveSlotButton();
			m_stateMachine.SetState( null );
		}
	}
	
	//Utility
	private void OnProfileSelected( GameObject obj )
	{
		UIIndexMarker indexMarker = obj.GetComponent<UIIndexMarker>();
		
		// The marker's index is the slot number, matching the button order used by
		// SetupSlotButtons.
		Singleton<SaveLoadManager>.Instance.SetCurrentPlayerIndex( indexMarker.m_index );
		
		UIMenuController.Instance.SwitchMenu( "chapter_selection", new EventArguments() );
	}
	
	private void OnDeletePressed( GameObject obj )
	{
		UIIndexMarker indexMarker = obj.GetComponent<UIIndexMarker>();
		
		m_deleteIndex = indexMarker.m_index;
		
		m_stateMachine.SetState( new SimpleStateMachine.StateUpdateHandler( UpdateDelete ) );
	}
	
	private void OnManageClicked()
	{
		m_stateMachine.SetState( new SimpleStateMachine.StateUpdateHandler( UpdateEnableDeleteButtons ) );
	}

	private void OnHelpClicked()
	{
		MonoSingleton<UIDialogController>.Instance.ShowMessageDialog( m_legalStuffDialog, new EventArguments(), true );
	}

	//Private..
	private void OnCancelClicked()
	{
		m_stateMachine.SetState( new SimpleStateMachine.StateUpdateHandler( UpdateCancelDelete ) );
	}
	
	// Menu Back Button Delegate.
	public override void OnMenuBackButtonPressed( EventArguments args )
	{
		// Call parent method.
		base.OnMenuBackButtonPressed( args );
		// Whether the first delete button is active tells if manage mode is on, so back leaves
		// manage mode instead of quitting.
		if ( m_deleteButtons[0].gameObject.activeSelf )
		{
			OnCancelClicked();
		}
		else
		{
			Debug.Log( "Application Quit!" );
			Application.Quit();
		}
	}
	
	private void SetupSlotButtons()
	{
		int buttonIndex = 0;
		foreach( UIButtonController button in m_profileButtons )
		{
			// Button order is slot order: the nth button draws profile n.
			PlayerProfile profile = Singleton<SaveLoadManager>.Instance.GetPlayerProfile( buttonIndex );
			// Each profile button's widget must be a UIProfileWidget for Init and Draw to run.
			UIProfileWidget profileWidget = button.ButtonWidget as UIProfileWidget;
			profileWidget.Init();
			profileWidget.Draw( profile );
			button.SetEnabled( true, true );
			++buttonIndex;
		}
	}
	
	private void HighlightActiveSlotButton()
	{
		int buttonIndex = 0;
		foreach( UIButtonController button in m_profileButtons )
		{
			PlayerProfile profile = Singleton<SaveLoadManager>.Instance.GetPlayerProfile( buttonIndex );
			if ( Singleton<SaveLoadManager>.Instance.CurrentProfile == profile )
			{
				button.SwitchState( true );
				// The active profile's button becomes the focus the menu starts from.
				m_currentFocusButton = button;
			}
			else
			{
				button.SwitchState( false );
			}
			
			++buttonIndex;
		}
		
		
		ShowButton( m_manageButton, true );
		ShowButton( m_aboutButton, true );
		
		ShowButton( m_manageCancelButton, false );
				
		m_chooseFileTip.gameObject.SetActive( true );
		m_chooseFileToDeleteTip.gameObject.SetActive( false );
	}
	
	private void EnableDeleteButtons()
	{
		foreach( UIButtonController button in m_deleteButtons )
		{
			ShowButton( button, true );
		}
		

		ShowButton( m_manageButton, false );
		ShowButton( m_aboutButton, false );
		ShowButton( m_manageCancelButton, true );		

		m_chooseFileTip.gameObject.SetActive( false );
		m_chooseFileToDeleteTip.gameObject.SetActive( true );
		
		// Focus on the back button.
		m_currentFocusButton = m_currentFocusButton.SwitchToNewSelectedButton( m_manageCancelButton );
	}
	
	private void DisableDeleteButtons()
	{
		foreach( UIButtonController button in m_deleteButtons )
		{
			ShowButton( button, false );
		}
	}
	
	private void ShowButton( UIButtonController button, bool isShown )
	{
		// A hidden button is also disabled and has its selection state cleared.
		button.SetEnabled( isShown, true );
		button.gameObject.SetActive( isShown );
		button.SwitchState( false );
	}
	
	private void LoadSaveData()
	{
		Singleton<SaveLoadManager>.Instance.IsEnabled = true;
		
		if ( Singleton<SaveLoadManager>.Instance.IsEnabled )
		{
			Singleton<SaveLoadManager>.Instance.LoadOnce();
		}
	}
}
