using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Input implementation that reads keys and axes from Unity Input through ImplementationKeyboard, and
/// turns the primary pointer (mouse button 0 at Input.mousePosition) into single-touch events.
/// </summary>
public class ImplementationMobile : ImplementationKeyboard
{
	// Pointer state of the frame before m_frame, and of m_frame. Events are derived from the change
	// between them, so every GetEvents call within one frame gives the same events.
	private int m_frame = -1;
	private bool m_wasDown;
	private Vector2 m_lastPosition;
	private bool m_isDown;
	private Vector2 m_position;

	/// <summary>
	/// Began when the button goes down, Moved while it is held and the pointer moves, Ended when it
	/// is released; nothing otherwise.
	/// </summary>
	protected override void FetchSingleTouch(ref List<System.EventArgs> ret)
	{
		if (Time.frameCount != m_frame)
		{
			m_frame = Time.frameCount;
			m_wasDown = m_isDown;
			m_lastPosition = m_position;
		}
		m_isDown = Input.GetMouseButton(0);
		Vector3 mouse = Input.mousePosition;
		m_position = new Vector2(mouse.x, mouse.y);

		TouchPhase phase;
		if (m_isDown && !m_wasDown)
		{
			phase = TouchPhase.Began;
		}
		else if (!m_isDown && m_wasDown)
		{
			phase = TouchPhase.Ended;
		}
		else if (m_isDown && (m_position.x != m_lastPosition.x || m_position.y != m_lastPosition.y))
		{
			phase = TouchPhase.Moved;
		}
		else
		{
			return;
		}

		TouchEvent touch = new TouchEvent();
		touch.phase = phase;
		touch.position = m_position;

		TouchEventArgs args = new TouchEventArgs();
		args.touchEvent = touch;
		ret.Add(args);
	}
}
