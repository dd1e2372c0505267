using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// User interface dialog controller that handles DialogView
/// </summary>
public class UIDialogController : MonoSingleton<UIDialogController>
{
    /// <summary>
    /// The m_dialog prefabs.
    /// </summary>
    public List<UIDialogBase> m_dialogPrefabs;

    /// <summary>
    /// The type of the dialogs.
    /// </summary>
    public enum DialogType
    {
        /// <summary>
        /// NONE never shows a dialog. Other values are matched against each prefab's m_DialogType,
        /// and the first match wins.
        /// </summary>
        NONE,
        PAUSE,
        END_OF_CHAPTER,
        END_OF_LEVEL,
        END_OF_GAME,
        END_OF_CHAPTER_DRALEVO,
        HOW_TO_PLAY,
        END_OF_GAME_DRALEVO,
        POPUP,
        LOOT_SEEDER,
        TOKEN_AWARDER,
        PURCHASE_OPPORTUNITY, 
        PURCHASE_CONFORMATION, 
        TOKEN_NEEDED
    }

    /// <summary>
    /// The m_dialog stack.
    /// </summary>
    private List<UIDialogBase> m_dialogStack;

    /// <summary>
    /// Input state to return to when the last dialog closes; null while no dialog is open.
    /// </summary>
    private InputStateBase m_previousSwitchState;

    /// <summary>
    /// Gets a value indicating whether the dialog response is OK 
    /// </summary>
    /// <value><c>true</c> if dialog response OK; otherwise, <c>false</c>.</value>
    public bool DialogResponseOK { get; set; }

    //---------------------------------------------------------------------
    // IMPLEMENT MonoSingleton<UIDialogController> INTERFACES START HERE
    //---------------------------------------------------------------------
    #region monosingleton overrides
    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake() 
    {
        // Created in Awake so that dialogs shown from other scripts' Start find the stack ready.
        m_dialogStack = new List<UIDialogBase>();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
    }
    #endregion


    #region State Management

    /// <summary>
    /// Called when [dialog enter].
    /// </summary>
    /// <param name='args'>
    /// Arguments.
    /// </param>
    public void OnDialogEnter(EventArguments args)
    {
        // The new dialog is already on the stack, so the one below it sits at Count-2.
        if(m_dialogStack.Count > 1)
        {
            // Get the second last one and call on lose focus
            m_dialogStack[m_dialogStack.Count-2].OnLoseFocus();
        }

        // Only the first dialog opened records the state to go back to; nested dialogs keep it.
        if(m_previousSwitchState == null)
        {
            m_previousSwitchState = MonoSingleton<InputStateController>.Instance.GetCurrentState();
        }
        MonoSingleton<InputStateController>.Instance.SwitchState("InputStateDialog");

        // Enter the newly pushed dialog
        m_dialogStack.Last().OnEnter(args);
    }

    /// <summary>
    /// Called when [dialog exit].
    /// </summary>
    /// <param name='args'>
    /// Arguments.
    /// </param>
    public void OnDialogExit(EventArguments args)
    {
        // Something to do with the dialog after extit
        m_dialogStack.Last().OnExit(args);

        // Then last, remove last dialog, should be careful about access from inside dialog controller

        // Note: For purely simplicity purpose, we use the member as parameter to avoid convert to eventarg
        //       If we require generic solution, we should use the eventArgs as parameter
        m_dialogStack.PopBack();

        // Call the next last's dialog focus member
        if(m_dialogStack.Count >= 1)
        {
            // The dialog now on top regains focus, which registers its delegates again and pauses.
            m_dialogStack.Last().OnFocused();
        }else
        {
            // The last dialog has closed: restore the state saved when the first opened, then
            // clear it for the next time.
            MonoSingleton<InputStateController>.Instance.SwitchStateWithState(m_previousSwitchState);
            m_previousSwitchState = null;
        }
    }
    #endregion

    /// <summary>
    /// Shows the message dialog.
    /// </summary>
    /// <returns>
    /// The message dialog.
    /// </returns>
    /// <param name='type'>
    /// Dialog type.
    /// </param>
    /// <param name='args'>
    /// Arguments.
    /// </param>
    /// <param name='isPause'>
    /// Whether the dialog pauses the game.
    /// </param>
    public UIDialogBase ShowMessageDialog(DialogType type, EventArguments args, bool isPause = true)
    {
        // Returns null for NONE, for a missing prefab list, or when no prefab matches the type.
        UIDialogBase dialog = null;
        
        // Figure out which dialog to use
        if (m_dialogPrefabs != null && type != DialogType.NONE)
        {
            // Find index
            dialog = m_dialogPrefabs.Find( r=>r.m_DialogType == type );
            dialog = ShowMessageDialog (dialog, args, isPause);            
        }

        return dialog;
    }

    public UIDialogBase ShowMessageDialog(UIDialogBase dialogPrefab, EventArguments args, bool isPause = true)
    {
        UIDialogBase dialog = null;
        
        // Figure out which dialog to use
        if (dialogPrefab != null)
        {
            
            // Parent to us
            dialog = ObjectCacheManager.Spawn<UIDialogBase>(dialogPrefab, Vector3.zero, Quaternion.identity);
            // Parenting to the controller is what NoDialogsOnScreen counts.
            dialog.transform.parent = transform;
            dialog.transform.localPosition = Vector3.zero;
            dialog.transform.localRotation = Quaternion.identity;
            
            // Show dialog
            dialog.gameObject.SetActive(true);
        }

        if(dialog != null)
        {
            // Switch to dialog mode
            m_dialogStack.Add(dialog);
            // Set before entering; OnEnter then focuses the dialog, and focusing pauses it.
            m_dialogStack[m_dialogStack.Count-1].IsPause = isPause;

            // Must come after the Add, because OnDialogEnter works on the top of the stack.
            OnDialogEnter(args);
        }

        return dialog;
    }

    /// <summary>
    /// Nos the dialogs on screen.
    /// </summary>
    /// <returns>
    /// The dialogs on screen.
    /// </returns>
    public bool NoDialogsOnScreen()
    {
        // Counts child objects, not the stack, so a closed dialog still counts until its delayed
        // Destroy runs.
        return transform.childCount == 0;
    }

    /// <summary>
    ///  Pop any currenct dialog on the stack
    /// </summary>
    public void PopDialog()
    {
        // Inner class call only
        OnDialogExit(new EventArguments());
    }

    /// <summary>
    /// Gets the current dialog.
    /// </summary>
    /// <returns>
    /// The current dialog.
    /// </returns>
    public UIDialogBase GetCurrentDialog()
    {
        // Null when no dialog is open.
        if(m_dialogStack.Count == 0)
        {
            return null;
        }
        return m_dialogStack.Last();
    }

    #region dralevo/syvavo stuff
    /// <summary>
    /// Subs the type for blade cast.
    /// </summary>
    /// <returns>
    /// The type for blade cast.
    /// </returns>
    /// <param name='type'>
    /// Type.
    /// </param>
    private DialogType SubstituteTypeForSyvaVo(DialogType type)
    {
        
        // Chapter and level ends map to END_OF_CHAPTER_DRALEVO, and game end maps to
        // END_OF_GAME_DRALEVO. Other types are returned unchanged.
        switch (type)
        {
        case DialogType.END_OF_CHAPTER:
        case DialogType.END_OF_LEVEL:
            type = DialogType.END_OF_CHAPTER_DRALEVO;
            break;
        case DialogType.END_OF_GAME:
            type = DialogType.END_OF_GAME_DRALEVO;
            break;
        default: 
            break;
        }
        return type;
    }
    #endregion   
    //---------------------------------------------------------------------
    // IMPLEMENT MonoSingleton<UIDialogController> INTERFACES END HERE
    //---------------------------------------------------------------------

}
