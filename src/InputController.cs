/*
 * Each frame, while InputStateController has a current state, this turns Unity input button
 * presses, gamepad axis movement and a few raw key codes into InputStateBase.ButtonState messages
 * for that state. It then runs the state's own Update. Awake chooses which input names to read: it
 * finds the first connected pad whose name contains one of three markers and appends that pad's
 * suffix to the names. Direction presses are sent once per press, while LEFT_LEVEL and RIGHT_LEVEL
 * are sent on every frame a direction is held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputController : MonoSingleton<InputController>
{
    public const string m_upEvent = "Up";
    public const string m_downEvent = "Down";
    public const string m_leftEvent = "Left";
    public const string m_rightEvent = "Right";
    public const string m_okEvent = "Ok";
    public const string m_backEvent = "Back";

    public const KeyCode remote_ok = (KeyCode)10;
    public const KeyCode remote_restart = KeyCode.Alpha1;
    public const KeyCode remote_debug = KeyCode.Alpha2;
    public const KeyCode remote_end_tier = KeyCode.Alpha3;
    public const KeyCode remote_back = KeyCode.Escape;

    /// <summary>
    /// Keys forwarded to the state as raw KeyCodes rather than ButtonStates; filled in Awake.
    /// </summary>
    List<KeyCode> m_keyCodes;
    string m_actionButton = "Action";
    string m_backButton = "Back";
    string m_debugButton = "Debug";
    string m_debugButton2 = "Debug2";
    string m_upButton = "Up";
    string m_downButton = "Down";
    string m_leftButton = "Left";
    string m_rightButton = "Right";
    string m_horizontalAxis = "Horizontal";
    string m_verticalAxis = "Vertical";

    /// <summary>
    /// Last direction read from each axis. Movement produces one message when the direction
    /// changes, rather than one per frame.
    /// </summary>
    InputStateBase.ButtonState m_lastHorizontal = InputStateBase.ButtonState.NONE;
    InputStateBase.ButtonState m_lastVertical = InputStateBase.ButtonState.NONE;

    /// <summary>
    /// Counted once in Awake, so a pad connected later does not turn on axis reading.
    /// </summary>
    int m_padCount;

    protected override void Awake()
    {
        // Only the keys in this list are forwarded as raw KeyCodes, once per press.
        m_keyCodes = new List<KeyCode>(new KeyCode[] { remote_debug });

        var padNames = Input.GetJoystickNames();
        
        m_padCount = padNames.Length;
        
        for (int i = 0; i < m_padCount; i++)
        {
            OnscreenConsole.Log("InputController -- Pad Name: " + padNames[i]);
        }

        // The first pad matching a marker decides the mapping and ends the loop. With no match,
        // the unsuffixed names stay. Example: an XBOX pad makes the horizontal axis read
        // Horizontal_JoyPad. The XBOX branch leaves the back button unchanged, and the Odie branch
        // leaves m_debugButton unchanged. Action, up, down, left and right are never remapped.
        for (int i = 0; i < m_padCount; i++)
        {
            if (padNames[i].Contains("XBOX"))
            {
                OnscreenConsole.Log("InputController -- Mapping To JoyPad");
                m_horizontalAxis = m_horizontalAxis + "_JoyPad";
                m_verticalAxis = m_verticalAxis + "_JoyPad";
                m_debugButton = m_debugButton + "_JoyPad";
                m_debugButton2 = m_debugButton2 + "_JoyPad";
                break;
            }
            else if (padNames[i].Contains("NVIDIA"))
            {
                OnscreenConsole.Log("InputController -- Mapping To Shield");
                m_horizontalAxis = m_horizontalAxis + "_Shield";
                m_verticalAxis = m_verticalAxis + "_Shield";
                m_backButton = m_backButton + "_Shield";
                m_debugButton = m_debugButton + "_Shield";
                m_debugButton2 = m_debugButton2 + "_Shield";
                break;
            }
            else if (padNames[i].Contains("Odie"))
            {
                OnscreenConsole.Log("InputController -- (Odie) Mapping To Shield");
                m_horizontalAxis = m_horizontalAxis + "_Shield";
                m_verticalAxis = m_verticalAxis + "_Shield";
                m_backButton = m_backButton + "_Shield";
                m_debugButton2 = m_debugButton2 + "_Shield";
                break;
            }
        }
    }

    void Update()
    {
        // Nothing is read or sent while there is no current state. GetCurrentState is looked up
        // again for each message, so if handling a message changes the state, later messages in
        // the same frame go to the new one.
        if (InputStateController.Instance.GetCurrentState() != null)
        {
            if (Input.GetButtonDown(m_actionButton))
            {
                ProcessButtonMessage(InputStateBase.ButtonState.ACTION);
            }

            if (Input.GetButtonDown(m_backButton))
            {
                ProcessButtonMessage(InputStateBase.ButtonState.BACK);
            }

			if (Input.GetButtonDown (m_debugButton))
			{
				ProcessButtonMessage (InputStateBase.ButtonState.DEBUG);
            }
            if (Input.GetButtonDown(m_debugButton2))
            {
                ProcessButtonMessage(InputStateBase.ButtonState.DEBUG2);
            }

            if (Input.GetButtonDown(m_upButton))
            {
                ProcessButtonMessage(InputStateBase.ButtonState.UP);
            }

            if (Input.GetButtonDown(m_downButton))
            {
                ProcessButtonMessage(InputStateBase.ButtonState.DOWN);
            }

            if (Input.GetButtonDown(m_leftButton))
            {
                ProcessButtonMessage(InputStateBase.ButtonState.LEFT);
            }

            if (Input.GetButtonDown(m_rightButton))
            {
                ProcessButtonMessage(InputStateBase.ButtonState.RIGHT);
            }

            // GetButton is true on every frame the button is held. The press frame sends both LEFT
            // and LEFT_LEVEL; later frames send LEFT_LEVEL alone.
            if (Input.GetButton(m_leftButton))
            {
                ProcessButtonMessage(InputStateBase.ButtonState.LEFT_LEVEL);
            }

            if (Input.GetButton(m_rightButton))
            {
                ProcessButtonMessage(InputStateBase.ButtonState.RIGHT_LEVEL);
            }

            if (m_padCount > 0)
            {
                float axis_horizontal = Input.GetAxis(m_horizontalAxis);
                // Any nonzero value counts as a direction, with no dead zone: negative is LEFT,
                // positive is RIGHT.
                InputStateBase.ButtonState horizonState = (axis_horizontal == 0.0f) ? InputStateBase.ButtonState.NONE : axis_horizontal < 0.0f ? InputStateBase.ButtonState.LEFT : InputStateBase.ButtonState.RIGHT;

                // A return to NONE sends nothing but resets m_lastHorizontal, so the next push
                // sends its direction again. Swinging straight from LEFT to RIGHT sends RIGHT.
                if (horizonState != m_lastHorizontal)
                {
                    if (horizonState != InputStateBase.ButtonState.NONE)
                    {
                        ProcessButtonMessage(horizonState);

                    }

                    m_lastHorizontal = horizonState;
                }

                if (horizonState == InputStateBase.ButtonState.LEFT)
                {
                    ProcessButtonMessage(InputStateBase.ButtonState.LEFT_LEVEL);
                }

                if (horizonState == InputStateBase.ButtonState.RIGHT)
                {
                    ProcessButtonMessage(InputStateBase.ButtonState.RIGHT_LEVEL);
                }

                float axis_vertical = Input.GetAxis(m_verticalAxis);
                // On this axis, negative maps to UP and positive to DOWN.
                InputStateBase.ButtonState vertState = (axis_vertical == 0.0f) ? InputStateBase.ButtonState.NONE : axis_vertical < 0.0f ? InputStateBase.ButtonState.UP : InputStateBase.ButtonState.DOWN;

                if (vertState != m_lastVertical)
                {
                    if (vertState != InputStateBase.ButtonState.NONE)
                    {
                        ProcessButtonMessage(vertState);
                    }

                    m_lastVertical = vertState;
                }
            }

            // remote_ok is tested as a raw key and sends the same ACTION as the action button.
            if (Input.GetKeyDown(remote_ok))
            {
                ProcessButtonMessage(InputStateBase.ButtonState.ACTION);
            }


            foreach (KeyCode keyCode in m_keyCodes)
            {
                if (Input.GetKeyDown(keyCode))
                {
                    InputStateController.Instance.GetCurrentState().ProcessButtonMsg(keyCode, null);
                }
            }

            InputStateController.Instance.GetCurrentState().Update();
        }
    }

    /// <summary>
    /// Uses the current state without checking it, so a caller outside Update must make sure one
    /// exists.
    /// </summary>
    public void ProcessButtonMessage(InputStateBase.ButtonState buttonState)
    {
        InputStateController.Instance.GetCurrentState().ProcessButtonMsg(buttonState, null);
    }

    public void DetectKeysUtility()
    {
        // Polls KeyCode values 0 to 511 and logs each key pressed this frame. GetKeyDown is true
        // only on the press frame, so this must be called every frame to catch every press.
        for (int k = 0; k < 512; k++)
        {
            if (Input.GetKeyDown((KeyCode)k))
            {
                OnscreenConsole.Log("Key Down: " + k.ToString());
            }
        }
    }
}
