/*
 * Holds a single active input state and swaps it for another, calling OnExit on the old state
 * before OnEnter on the new one. States subclass InputStateBase and override only the handlers
 * they need.
 */
using System;
using UnityEngine;

public class InputStateBase
{
	public enum ButtonState
	{
		NONE = 0,
		ACTION,
		BACK,
		DEBUG,
		DEBUG2,
		UP,
		DOWN,
		LEFT,
		RIGHT,
		LEFT_LEVEL,
		RIGHT_LEVEL,
		COUNT,
	}

    public virtual void OnEnter()
    {
    }

    public virtual void OnExit()
    {
    }
	
	public virtual void ProcessButtonMsg(ButtonState state, string msg = null)
	{
        // A button state that a subclass does not handle only logs a warning.
        Debug.LogWarning("Button State Not Handled : " + state.ToString());
	}

    public virtual void ProcessJoystickValues(float xValue, float yValue)
    {
    }
    public virtual void ProcessButtonMsg(KeyCode key, string msg = null)
    {        
    }


    public virtual void Update()
    {
      
    }
}

public class InputStateController : MonoSingleton<InputStateController>
{
    InputStateBase m_currentState;

    protected override void Awake()
    {
        m_currentState = null;
    }

    public InputStateBase GetCurrentState()
    {
        return m_currentState;
    }
	
	public void SwitchState(string state_name)
	{
        InputStateBase newState = null;
        if (state_name != null)
        {
            // The name must resolve through Type.GetType, for example a namespace-qualified class
            // name; otherwise type is null and CreateInstance throws.
            System.Type type = Type.GetType(state_name);
            newState = (InputStateBase)Activator.CreateInstance(type);
        }
        SwitchStateWithState(newState);
	}
	
	public void SwitchStateWithState(InputStateBase newState)
	{
    	// Switching to the state already active does nothing, so neither hook fires again; passing
    	// null only exits the current state.
    	if (m_currentState != newState)
    	{
            if (m_currentState != null)
                m_currentState.OnExit();
    	
        	m_currentState = newState;
        	if( m_currentState != null )
        		m_currentState.OnEnter();
        }
	}
}
