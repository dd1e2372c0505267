using UnityEngine;

/// <summary>
///  Dialog info structure.
/// </summary>
public class DialogInfo{
    public string m_message;

    public EventArguments m_okArgs;
    public EventArguments m_cancelArgs;
}

/// <summary>
///  Base class for dialog.
/// </summary>
public class UIDialogBase : MonoBehaviour 
{
    public UIDialogController.DialogType m_DialogType;

    public bool m_playAnimationAfterClose = false;

    public UIButtonController m_currentFocusButton = null;

    protected EventArguments m_okArgs = new EventArguments();
    protected EventArguments m_cancelArgs = new EventArguments();

    public virtual void InitInfo(DialogInfo info)
    {
        // Null args in info keep the defaults, so the ok and cancel args are never null.
        if(info.m_okArgs != null)
        {
            m_okArgs = info.m_okArgs;
        }

        if(info.m_cancelArgs != null)
        {
            m_cancelArgs = info.m_cancelArgs;
        }
    }

    protected virtual float DestroyAfterNSeconds
    {
        get{
            if(m_playAnimationAfterClose){
                // Calculate the time for the animation
                float t = 0.0f;
                // The longest duration plus delay among child tweens. E.g. tweens of 0.3+0.1 and
                // 0.5+0 give 0.5.
                UITweener[] uitl = GetComponentsInChildren<UITweener>();
                foreach(UITweener ui in uitl)
                {
                    if(t < ui.duration + ui.delay)
                    {
                        t = ui.duration + ui.delay;
                    }
                }

                return t;
            }

            // Without the close animation, there is no delay before Destroy.
            return 0.0f;
        }
    }

    protected virtual void PlayAnimation(bool forward){
        UITweener[] uitl = GetComponentsInChildren<UITweener>();
        foreach(UITweener ui in uitl)
        {
            // Every child tween is played; false plays them in reverse when closing.
            ui.Play(forward);
        }
    }

    #region state change

    /// <summary>
    /// Called when [enter].
    /// </summary>
    public virtual void OnEnter(EventArguments args)
    {
        // Focusing also pauses the game.
        OnFocused();
    }

    /// <summary>
    /// Called when [exit].
    /// </summary>
    public virtual void OnExit(EventArguments args)
    {
        // Give back the input delegates saved by OnFocused before the dialog goes away.
        OnLoseFocus();

        if(m_playAnimationAfterClose)
        {
            // The reverse animation starts before Clean, whose Destroy delay is the length of the
            // tweens.
            PlayAnimation(false);
        }

        Clean ();

        // This unpauses regardless of the dialogs below; the one that regains focus pauses again.
        SetPause(false);
    }
    #endregion

    /// <summary>
    ///  Called when tween finish playing. Note: Call this function on the FIRST TWEEN in step queue
    /// </summary>
    public virtual void OnAnimationComplete()
    {   }

    /// <summary>
    /// Clean this instance.
    /// </summary>
    protected virtual void Clean()
    {
        // Destroy is delayed by the longest tween so the closing animation can finish.
        Destroy(gameObject, DestroyAfterNSeconds);
    }

    #region Button stuff
    protected virtual UIButtonController GetButtonWithName(string buttonName)
    {
        // Returns the first child button whose object name matches, or null if there is none.
        UIButtonController[] arr = gameObject.GetComponentsInChildren<UIButtonController>();
        if(arr != null)
        {
            foreach (UIButtonController b in arr) {
                if(b.name == buttonName){
                    return b;
                }
            }
        }

        return null;
    }

    /// <summary>
    ///  Dialog button action, handle any event
    /// </summary>
    public virtual void OnDialogButtonPressed(EventArguments args){
        // A dialog without a focus button has no button to move from or press
        if(m_currentFocusButton == null)
        {
            return;
        }

        // Process first
        m_currentFocusButton = m_currentFocusButton.ProcessButtonEvent(args);
    }

    /// <summary>
    ///  This function will be called when the dialog has been focused
    /// </summary>
    public virtual void OnFocused()
    {
        // Put down all delegate
        MonoSingleton<EventCenter>.Instance.SaveAndClearDelegates();

        // Then register all delegate required by this dialog
        MonoSingleton<EventCenter>.Instance.RegisterDelegate("Up", OnDialogButtonPressed);
        // Every direction and Ok go to the focused button. Back goes to OnBackButtonPressed.
        MonoSingleton<EventCenter>.Instance.RegisterDelegate("Down", OnDialogButtonPressed);
        MonoSingleton<EventCenter>.Instance.RegisterDelegate("Left", OnDialogButtonPressed);
        MonoSingleton<EventCenter>.Instance.RegisterDelegate("Right", OnDialogButtonPressed);
        MonoSingleton<EventCenter>.Instance.RegisterDelegate("Ok", OnDialogButtonPressed);
        MonoSingleton<EventCenter>.Instance.RegisterDelegate("Back", OnBackButtonPressed);

        // Select the first UIButtonController as default focus
        if(m_currentFocusButton != null)
        {
            // When focus returns, the button that last had focus is highlighted again.
            m_currentFocusButton.SetEnabled(
                true,
                false
            );

            m_currentFocusButton.SwitchState(true);
        }

        // Focusing always sets IsPause to true and timeScale to 0.
        SetPause(true);
    }

    /// <summary>
    ///  This function will be called when the dialog lose focus, some other dialog or state change
    ///  happens
    /// </summary>
    public virtual void OnLoseFocus()
    {
        // Undoes the SaveAndClearDelegates in OnFocused. Each focus must be paired with one loss
        // of focus, or the saved delegate sets get out of step.
        MonoSingleton<EventCenter>.Instance.RestoreDelegates();
    }

    /// <summary>
    /// Raises the back button pressed event.
    /// </summary>
    /// <param name='args'>
    /// Arguments.
    /// </param>
    public virtual void OnBackButtonPressed(EventArguments args)
    {

    }

    #endregion

    #region property
    /// <summary>
    /// Gets or sets a value indicating whether this instance is pause.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is pause; otherwise, <c>false</c>.
    /// </value>
    public bool IsPause
    {
        get;

        set;
    }
    #endregion

    /// <summary>
    /// Sets the flag for pause game.
    /// </summary>
    /// <param name='isPaused'>
    /// Is paused.
    /// </param>
    private void SetPause(bool isPaused)
    {
        // timeScale is global, so this pauses or resumes the whole game, not just this dialog.
        IsPause = isPaused;

        // Also set Unity's internal flag 
        Time.timeScale = isPaused ? 0.0f : 1.0f;
    }
}
