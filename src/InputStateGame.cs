/*
 * Maps gameplay input onto the pinball game controller. Button and key messages trigger launches,
 * duck rotation, restarts, pause and debug toggles. Left and right buttons only arm latch timers,
 * and Update turns those into launcher moves on each frame. Holding both latches for over a second
 * reloads the scene. OnEnter and OnExit add and remove the same restart key-up handler, so they
 * must be called in matching pairs.
 */
using UnityEngine;

public class InputStateGame : InputStateBase {

	// To be useful this value as to be several frames worth
	// This will latch the player launcher direction for about 18 frames.
	const float k_controlLatchTime						= 0.3f;
	/// <summary>
	/// Seconds both latches must overlap before Update reloads the level.
	/// </summary>
	const float k_restartTime							= 1.0f;
	/// <summary>
	/// Input button whose release restarts the level, through InputManager's key-up layer.
	/// </summary>
	const string k_restartButton						= "Restart";

	/// <summary>
	/// Each LEFT_LEVEL or RIGHT_LEVEL message refills its latch to the full latch time, and Update
	/// drains it by frame time.
	/// </summary>
	private float m_leftControlTimer					= 0.0f;
	private float m_rightControlTimer					= 0.0f;
	/// <summary>
	/// Time accumulated while both latches are active; it resets to zero as soon as either one runs
	/// out.
	/// </summary>
	private float m_restartTimer						= 0.0f;

	public InputStateGame() 
	{
		
	}

	public override void OnEnter ()
	{
		base.OnEnter ();
		InputManager.AddKeyboardHandler<KeyUpEventArgs>(InputManager.KeyUpLayer, k_restartButton, OnRestart);
	}

	public override void OnExit ()
	{
		base.OnExit ();
		// Uses the same layer, button and method as OnEnter, so the handler registered there is
		// the one removed.
		InputManager.RemoveKeyboardHandler<KeyUpEventArgs>(InputManager.KeyUpLayer, k_restartButton, OnRestart);
	}

	// BUTTON_STATES
	public override void ProcessButtonMsg(ButtonState state, string msg = null)
	{
		switch (state)
		{
		case ButtonState.ACTION:
			MonoSingleton<Globals>.Instance.m_hideDevelopmentUI = true;
			MonoSingleton<FPSCounter>.Instance.IncrementCounter();
			OnLaunchButtonDown();
			break;
		case ButtonState.LEFT_LEVEL:
			// Only arms the latch; the move happens in Update while the timer is positive, so one
			// message moves the launcher on several frames.
			m_leftControlTimer = k_controlLatchTime;
			break;
		case ButtonState.RIGHT_LEVEL:
			m_rightControlTimer = k_controlLatchTime;
			break;
		case ButtonState.BACK:
			OnBackPressed();
			break;
		case ButtonState.DOWN:
            MonoSingleton<Pinball.GameController>.Instance.m_brace.RotateDucksDown();
			break;
		case ButtonState.UP:
			MonoSingleton<Pinball.GameController>.Instance.m_brace.RotateDucksUp();
			break;
		case ButtonState.DEBUG:
			OnDebug();
			break;
		case ButtonState.DEBUG2:
			OnDebug2();
			break;
		default:
			break;
		}
	}

	// KEYCODES 
	public override void ProcessButtonMsg(KeyCode key, string msg = null)
	{
		switch (key)
		{
		case KeyCode.Alpha1:
			// Nulls are passed because OnRestart never reads its arguments.
			OnRestart(null, null);
			break;
		case KeyCode.Alpha3:
			MonoSingleton<Pinball.GameController>.Instance.ForceEndOfTier();
			break;
		case KeyCode.Escape:
			OnBackPressed();
			break;
		case KeyCode.Alpha2:
			OnDebug();
			break;
		default:
			break;
		}
	}

	// JOYSTICK
	public override void ProcessJoystickValues(float xValue, float yValue)
	{
        MonoSingleton<Pinball.GameController>.Instance.m_launcher.GoLeftRight(xValue);
	}

	public override void Update ()
	{
		// With a latch of 0.3 and frames of about 0.0167 s at 60 fps, OnLeftDown is called about
		// 18 times before the timer drops to zero or below.
		if (m_leftControlTimer > 0.0f) {
            OnLeftDown();
			m_leftControlTimer -= Time.deltaTime;
		} 
		if (m_rightControlTimer > 0.0f) {
            OnRightDown();
			m_rightControlTimer -= Time.deltaTime;
		}

		// Check to see if we need to restart the game
		if (m_leftControlTimer > 0.0f && m_rightControlTimer > 0.0f) 
		{
			// Checked after the decrements, so a latch that expired this frame doesn't count; with
			// both latches kept topped up at 60 fps, the total passes 1.0 after about 61 frames.
			m_restartTimer += Time.deltaTime;

			if (m_restartTimer > k_restartTime)
			{
				OnRestart(null, null);
			}
		} 
		else 
		{
			m_restartTimer = 0.0f;
		}
	}

	void OnLaunchButtonDown()
	{
		MonoSingleton<Pinball.GameController>.Instance.m_launcher.Shoot(true);
	}

	void OnLeftDown()
	{
		MonoSingleton<Pinball.GameController>.Instance.m_launcher.GoLeft();
	}

	void OnRightDown()
	{
		MonoSingleton<Pinball.GameController>.Instance.m_launcher.GoRight();
	}

	void OnRestart(object sender, KeyUpEventArgs evt)
	{
		// Reloads the current scene by index, which resets all scene state.
		Application.LoadLevel(Application.loadedLevel);
	}

	void OnDebug()
	{
		OnscreenConsoleView.IsVisible = !OnscreenConsoleView.IsVisible;
	}

	void OnDebug2()
	{
		MonoSingleton<UIHudController>.Instance.ToggleFPSDisplay();
	}

	public void OnBackPressed()
	{

        // Pause only opens when no dialog is showing, so repeated Back presses don't stack pause
        // dialogs.
        if (MonoSingleton<UIDialogController>.Instance.NoDialogsOnScreen())
		{
			MonoSingleton<UIDialogController>.Instance.ShowMessageDialog(
				UIDialogController.DialogType.PAUSE,
				new EventArguments(),
				true);
		}
	}
    
}
