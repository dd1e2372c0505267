/*
 * Pause dialog whose actions close it through UIDialogController and ask GameController to restart
 * the chapter or return to the main menu. Buttons are enabled on entry and disabled after any
 * action, so further presses are ignored while the dialog closes. Other dialogs derive from it and
 * override SetButtonState with their own button names.
 */
using UnityEngine;
using Pinball;

public class UIDialogPause : UIDialogBase
{
    public override void OnEnter( EventArguments args)
    {
        base.OnEnter(args);
        SetButtonState(true);
    }

    public override void OnExit(EventArguments args)
    {
        base.OnExit(args);
    }

    /// <summary>
    /// The back button and next chapter both end here, so they behave like continue.
    /// </summary>
    public void OnContinuePressed()
    {
        MonoSingleton<UIDialogController>.Instance.OnDialogExit(new EventArguments());
        SetButtonState(false);
    }

    public override void OnBackButtonPressed(EventArguments args)
    {
        base.OnBackButtonPressed(args);
        OnContinuePressed();
    }

    public void OnNextChapterPressed()
    {
        OnContinuePressed();
    }
    
    /// <summary>
    /// The dialog closes even when the replay is refused; only a warning is logged.
    /// </summary>
    public void OnRestartPressed()
    {
        if( !MonoSingleton<GameController>.Instance.ReplayCurrentChapter() )
        {
            Debug.LogWarning( "Unable to play current chapter again.  Was it already ending the chapter?");
        }
        
        MonoSingleton<UIDialogController>.Instance.OnDialogExit(new EventArguments());
        SetButtonState(false);        
    }
    
    protected void OnMainMenuPressed()
    {
        // Unlike restart, the dialog stays open on failure, though its buttons are still disabled.
        if( MonoSingleton<GameController>.Instance.ReturnToMainMenu() )
        {
            MonoSingleton<UIDialogController>.Instance.OnDialogExit(new EventArguments() ); 
        }
        else
        {
            Debug.LogWarning( "Unable to return to main menu or quit.");
        }
        
        SetButtonState(false);
    }

    /// <summary>
    /// This is virtual so subclasses can disable their own buttons. The virtual call in
    /// OnContinuePressed therefore reaches their override.
    /// </summary>
    protected virtual void SetButtonState(bool isEnabled)
    {
        EnableButtonWithName( "btn_continue", isEnabled );
        EnableButtonWithName( "btn_main_menu", isEnabled ); 
        EnableButtonWithName( "btn_restart_chapter", isEnabled ); 
        EnableButtonWithName( "btn_next_chapter", isEnabled ); 
        EnableButtonWithName( "btn_buy", isEnabled ); 
    }

    /// <summary>
    /// Names not found in the dialog are skipped, so one list can serve dialogs that lack some of
    /// these buttons.
    /// </summary>
    protected void EnableButtonWithName(string name, bool isEnabled)
    {
        UIButtonController button = GetButtonWithName( name );
        if( button != null )
        {
            button.SetEnabled( isEnabled, false );        
        }
    }
}
