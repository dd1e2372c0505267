/*
 * A menu button that can be enabled, selected and pressed, and is linked to neighbour buttons in
 * four directions so that input can move the selection between buttons. Awake can build a display
 * widget from a prefab, and then it forces the button into the disabled state. A caller must
 * therefore call SetEnabled(true) before the button can be selected or pressed. Input names go
 * through ProcessButtonEvent, which either presses the button or picks a neighbour.
 * SwitchToNewSelectedButton then moves the selection and returns whichever button is now current,
 * and the caller keeps that as its active button.
 */
using UnityEngine;
using Pinball;
using Utility;

public class UIButtonController : MonoBase 
{ 
    public string m_buttonText = "Text";
    public string m_buttonTextKey;
    public float  m_buttonScale = 1.0f;
    public UIButtonController m_upper;
    public UIButtonController m_lower;
    public UIButtonController m_left;
    public UIButtonController m_right;
    public UIButtonDisplayWidget m_buttonWidgetPrefab = null;
    private UIButtonDisplayWidget m_buttonWidget = null;
    
    public bool     IsEnabled {get; private set;}
    public bool     IsSelected {get; private set;}
    
    private UIButtonMessage m_buttonMsg = null;
    
    public UIButtonDisplayWidget ButtonWidget {
        get { return m_buttonWidget; } 
    }
    
    protected override void Awake()
    {
        //save the msg for later
        m_buttonMsg = GetComponent<UIButtonMessage>();
        
        //create the child widget
        if (m_buttonWidgetPrefab != null)
        {
            m_buttonWidget = (UIButtonDisplayWidget)Instantiate(m_buttonWidgetPrefab);
            
            // The clone is named after this button and placed at its local origin with unit scale,
            // so it sits over the button.
            m_buttonWidget.transform.name = name + "_widget";
            
            m_buttonWidget.transform.parent        = this.transform;
            m_buttonWidget.transform.localPosition = Vector3.zero;
            m_buttonWidget.transform.localScale    = Vector3.one;
                    
            m_buttonWidget.Init(m_buttonText, m_buttonTextKey, m_buttonScale);
            m_buttonWidget.gameObject.SetActive(true);
            
            m_buttonWidgetPrefab = null;
        }
        else
        {
            m_buttonWidget = null;
        }
        
        // This call is forced so the widget's disabled visuals are applied even though IsEnabled
        // is already false and the change check alone would skip it.
        SetEnabled(false, true);
    }

    public virtual UIButtonController ProcessButtonEvent(EventArguments args)
    {
        ButtonArguments buttonArgs = args as ButtonArguments;
        // The args must be ButtonArguments, because only their button name is used.
        return ProcessButtonEvent(buttonArgs.m_buttonName);
    }
    
    
    public virtual UIButtonController ProcessButtonEvent(string buttonName)
    {
        UIButtonController toButton = null;
        
		// Ok presses this button and keeps the selection here. A direction picks the linked
		// neighbour, which may be null. Any other name picks nothing, so the result is this
		// button.
		switch (buttonName)
        {
            case "Ok": //PS3
                PressButton();
            break;
            case "Up": //keyboard and me
                toButton = m_upper;
                
            break;
            case "Down": //keyboard and me
                toButton = m_lower;
                
            break;
            case "Left": //keyboard and me
                toButton = m_left;
                
            break;
            case "Right": //keyboard and me
                toButton = m_right;
                
            break;
			 default:
                toButton = null;
			break;
		}
		return SwitchToNewSelectedButton(toButton); 
    }
	
    public UIButtonController SwitchToNewSelectedButton(UIButtonController newButton)
    {
        // A missing or disabled neighbour keeps the selection here and plays no sound. Otherwise
        // the neighbour is selected before this button is cleared, and the neighbour is returned
        // as the new current button.
        if (newButton != null && newButton.IsEnabled == true)
        {
			MonoSingleton<UIHudController>.Instance.PlaySound(SoundDictionary.ClipType.UI_MENU_SCROLL);
            newButton.SwitchState(true);
            SwitchState(false);
            return newButton;
        }
        return this;
    }
      
    public virtual void SwitchState(bool isSelected)
    {
        // Selection changes are ignored while the button is disabled, so a disabled button never
        // shows the hover state.
        if (IsEnabled)
        {
            IsSelected = isSelected;
            
            //draw the state change
            if (m_buttonWidget != null)
            {
                m_buttonWidget.OnHover(isSelected);
            }
        }
    }
    
    public virtual void SetEnabled( bool isEnabled, bool forced = false )
    {
        // The widget callbacks fire only on a real change of state, unless the caller forces them.
        if (IsEnabled != isEnabled || forced)
        {
            if (m_buttonWidget != null)
            {
                if (!isEnabled)
                {
                    m_buttonWidget.OnButtonDisabled();
                }
                else
                {
                    m_buttonWidget.OnButtonEnabled();
                }
            }
            IsEnabled = isEnabled;
        }
    }
    
    public virtual void PressButton()
    {
        // Pressing a disabled button does nothing. An enabled one plays the select sound and
        // passes the click to the UIButtonMessage on the same object, if there is one.
        if (IsEnabled)
        {
			MonoSingleton<UIHudController>.Instance.PlaySound(SoundDictionary.ClipType.UI_MENU_SELECT);
            if (m_buttonMsg)
                m_buttonMsg.OnClick();
        	
        }
    }
};
