/*
 * Draws an on-screen debug pad, only in debug builds or the editor, and turns held mouse presses
 * over its buttons into input messages. Direction buttons go through InputController, while OK and
 * MENU go straight to the current input state as ACTION and Escape. The button rects use negative
 * coordinates, which AdjustRectToScreenSize anchors to the right and bottom edges.
 */
using UnityEngine;

public class InputStateMenuGUI : MonoSingleton<InputStateMenuGUI> {

	// start point in the center
	Rect m_leftButton = new Rect(-170,-280,40,50);
	/// <summary>
	/// On a 1280x720 screen this button lands at x 1150, y 390.
	/// </summary>
	Rect m_upButton = new Rect(-130,-330,40,50);
	Rect m_confirm = new Rect(-130,-280,40,50);
	Rect m_downButton = new Rect(-130,-230,40,50);
	Rect m_rightButton = new Rect(-90,-280,40,50);
	Rect m_optionButton = new Rect(-90,-230,60,50);

	void OnGUI() 
	{
		if (!Debug.isDebugBuild && !Application.isEditor || MonoSingleton<Globals>.Instance.forbidGUI)
		{
			return;
		}

		// had a conversion issue between the rect and vector ...
		Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

		// left
		Rect offsetLeft = AdjustRectToScreenSize(m_leftButton);
		// The button's return value is ignored; the press is read from the raw mouse state, so the
		// message repeats on every OnGUI call while the mouse is held over it.
		GUI.Button(offsetLeft, "Left");
		
		bool isLeftDown = Input.GetMouseButton(0) && offsetLeft.Contains(mouse);
		if (isLeftDown)
		{
			MonoSingleton<InputController>.Instance.ProcessButtonMessage(InputStateBase.ButtonState.LEFT);
		}

		// right
		Rect offsetRight = AdjustRectToScreenSize(m_rightButton);
		GUI.Button(offsetRight, "Right");
		
		bool isRightDown = Input.GetMouseButton(0) && offsetRight.Contains(mouse);
		if (isRightDown)
		{
			MonoSingleton<InputController>.Instance.ProcessButtonMessage(InputStateBase.ButtonState.RIGHT);
		}

		// up
		Rect offsetUp = AdjustRectToScreenSize(m_upButton);
		GUI.Button(offsetUp, "Up");
		
		bool isUpDown = Input.GetMouseButton(0) && offsetUp.Contains(mouse);
		if (isUpDown)
		{
			MonoSingleton<InputController>.Instance.ProcessButtonMessage(InputStateBase.ButtonState.UP);
		}

		// down
		Rect offsetDown = AdjustRectToScreenSize(m_downButton);
		GUI.Button(offsetDown, "Down");
		
		bool isDownDown = Input.GetMouseButton(0) && offsetDown.Contains(mouse);
		if (isDownDown)
		{
			MonoSingleton<InputController>.Instance.ProcessButtonMessage(InputStateBase.ButtonState.DOWN);
		}


		// ok
		Rect offsetConfirm = AdjustRectToScreenSize(m_confirm);
		GUI.Button(offsetConfirm, "OK");
		
		bool isConfirmDown = Input.GetMouseButton(0) && offsetConfirm.Contains(mouse);
		if (isConfirmDown)
		{
			// Unlike the direction buttons, this skips InputController and calls the active state
			// directly.
			MonoSingleton<InputStateController>.Instance.GetCurrentState().ProcessButtonMsg(InputStateBase.ButtonState.ACTION);
		}
		
		// option
		Rect offsetOption = AdjustRectToScreenSize(m_optionButton);
		GUI.Button(offsetOption, "MENU");
		
		bool isOptionDown = Input.GetMouseButton(0) && offsetOption.Contains(mouse);
		if (isOptionDown)
		{
			MonoSingleton<InputStateController>.Instance.GetCurrentState().ProcessButtonMsg(KeyCode.Escape);
		}
	}

	// move the rect position based on screen size
	Rect AdjustRectToScreenSize(Rect rect)
	{
		// check for aligning with the right edge
		if (rect.x < 0)
		{
			// For example, x of -170 on a 1280-wide screen becomes 1110, measured back from the
			// right edge.
			rect.x += Screen.width;
		}

		// check for aligning with the bottom edge
		if (rect.y < 0)
		{
			rect.y += Screen.height;
		}

		return rect;
	}
}
