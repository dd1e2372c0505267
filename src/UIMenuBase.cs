using UnityEngine;

public class UIMenuBase : MonoBehaviour
{
	public UIButtonController m_currentFocusButton;
	
	public string m_menuName = string.Empty;
		
	void Awake()
	{
		Init();
	}
	
	protected virtual void Init()
	{
		// The menu name is found by matching this component's runtime type against the prefab
		// list, so two entries of one type always resolve to the first name.
		for(int i = 0; i < UIMenuController.Instance.m_menuList.Count; i++)
		{	
			if(GetType() == UIMenuController.Instance.m_menuList[i].GetType())
			{
				m_menuName = UIMenuController.Instance.m_menuName[i];
				return;
			}		
		}
	}
	
	public virtual void OnFocused()
	{
		if( m_currentFocusButton != null )
		{
			m_currentFocusButton.SwitchState( true );
			OnButtonFocused(m_currentFocusButton);
		}

		// Every OnFocused registration must be undone in OnLostFocus, or handlers from a hidden
		// menu keep firing.
		EventCenter.Instance.RegisterDelegate(m_menuName, OnMenuEnterCallback);
		EventCenter.Instance.RegisterDelegate("Up", OnMenuButtonPressed);
		EventCenter.Instance.RegisterDelegate("Down", OnMenuButtonPressed);
		EventCenter.Instance.RegisterDelegate("Left", OnMenuButtonPressed);
		EventCenter.Instance.RegisterDelegate("Right", OnMenuButtonPressed);
		EventCenter.Instance.RegisterDelegate("Ok", OnMenuButtonPressed);
		EventCenter.Instance.RegisterDelegate("Back", OnMenuBackButtonPressed);

		InputStateController.Instance.SwitchState("InputStateMenu");
	}
	
	public virtual void OnLostFocus()
	{
		EventCenter.Instance.UnRegisterDelegate(m_menuName);
		EventCenter.Instance.UnRegisterDelegate("Up");
		EventCenter.Instance.UnRegisterDelegate("Down");
		EventCenter.Instance.UnRegisterDelegate("Left");
		EventCenter.Instance.UnRegisterDelegate("Right");
		EventCenter.Instance.UnRegisterDelegate("Ok");
		EventCenter.Instance.UnRegisterDelegate("Back");
	}
	
	public virtual void OnEnter(EventArguments args)
	{
		OnFocused();
	}

	public virtual void OnMenuBackButtonPressed(EventArguments args)
	{
	}
	
	public virtual void OnMenuEnterCallback(EventArguments args)
	{
	}
	
	public virtual void OnMenuButtonPressed(EventArguments args)
	{
		// to make sure m_currentFocusButton doesn't change unnecessarily
        if(m_currentFocusButton == null)
            return;

        // save the initial m_currentFocusButton
		UIButtonController initialButton = m_currentFocusButton;
			
		// set the new button in focus if any
		UIButtonController newButton = m_currentFocusButton.ProcessButtonEvent(args);
		if (newButton != null)
		{
			m_currentFocusButton = newButton;
		}
		
		// check if we can proceed without keeping the button in focus
		if (!CanProceed())
		{
		    // When CanProceed refuses, the new button is switched off and focus goes back to the
		    // original one, which is switched on last in case it is the same button.
		    m_currentFocusButton.SwitchState(false);
		    // set initial button in focus
			initialButton.SwitchState(true);
			m_currentFocusButton = initialButton;
		} 
		else if (initialButton != m_currentFocusButton)
		{
            // fire button focused event
			OnButtonFocused(m_currentFocusButton);
		}
	}
	
	protected virtual bool CanProceed()
	{
		return true;
	}
	
	public virtual void OnButtonFocused(UIButtonController button)
	{
		
	}
	
	public virtual void OnExit()
	{
		// The menu is despawned before its handlers are unregistered.
		ObjectCacheManager.Despawn(transform);
		OnLostFocus();
	}
}
