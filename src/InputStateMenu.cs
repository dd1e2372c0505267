/*
 * Turns menu input into named UI events. Directional, OK and Back buttons are broadcast through
 * EventCenter as Up, Down, Left, Right, Ok and Back, and Escape also maps to Back. Unhandled keys
 * are logged as errors.
 */
using UnityEngine;

public class InputStateMenu : InputStateBase
{

	public InputStateMenu() 
	{
		
	}

	public override void OnEnter ()
	{
		base.OnEnter ();
	}

	public override void OnExit ()
	{
		base.OnExit ();
	}

	// BUTTON_STATES
	public override void ProcessButtonMsg(ButtonState state, string msg = null)
	{
		switch (state) {
		case ButtonState.ACTION:
			SendEventToUI("Ok");
			break;
		case ButtonState.DOWN:
			SendEventToUI("Down");
			break;
		case ButtonState.UP:
			SendEventToUI("Up");
			break;
		case ButtonState.LEFT:
			SendEventToUI("Left");
			break;
		case ButtonState.RIGHT:
			SendEventToUI("Right");
			break;
		case ButtonState.BACK:
			SendEventToUI("Back");
			break;
		case ButtonState.DEBUG:
			OnDebug();
			break;
		default:
			break;
		}
	}

	// KEYCODES
	public override void ProcessButtonMsg (KeyCode key, string msg = null)
	{
		switch (key)
		{
		case KeyCode.Escape:
			SendEventToUI("Back");
			break;
		case KeyCode.Alpha2:
			OnDebug();
			break;
		default:
			// Unlike the game state, unhandled keys here are reported rather than silently
			// ignored.
			Debug.LogError("Illegal Key Sent To InputStateMenu");
			break;
		}
	}

	public override void Update ()
	{

	}

	void SendEventToUI(string msg)
	{
		// The same string is both the message name and the event's button name, so listeners can
		// match on either.
		ButtonArguments evt = new ButtonArguments();
		evt.m_buttonName = msg;
		MonoSingleton<EventCenter>.Instance.SendMsg(msg, evt);
	}

	void OnDebug()
	{
		OnscreenConsoleView.IsVisible = !OnscreenConsoleView.IsVisible;
	}
}
