// Stand-in for NGUI 2's UITweener: waits its delay, runs a factor 0..1 over its duration frame by frame on real time (NGUI ignores the time scale by default), then stops and sends callWhenFinished.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay = 0.0f;
	public float duration = 1.0f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	private bool m_started = false;
	private float m_startTime = 0.0f;
	private float m_factor = 0.0f;
	private float m_direction = 1.0f;

	void Update()
	{
		if (!m_started)
		{
			m_started = true;
			m_startTime = Time.realtimeSinceStartup + delay;
		}
		if (Time.realtimeSinceStartup < m_startTime)
			return;

		m_factor += m_direction * ((duration > 0.0f) ? EngineLoop.FrameStep / duration : 1.0f);
		bool isFinished = (m_direction > 0.0f) ? m_factor >= 1.0f : m_factor <= 0.0f;
		m_factor = Mathf.Clamp(m_factor, 0.0f, 1.0f);
		OnUpdate(m_factor, isFinished);

		if (isFinished)
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Plays towards 1 (forward) or back towards 0. A tween that was stopped waits its delay again.
	public void Play(bool forward)
	{
		if (!enabled)
			m_started = false;
		m_direction = forward ? 1.0f : -1.0f;
		enabled = true;
	}

	// Back to the start of the current direction, showing that end.
	public void Reset()
	{
		m_started = false;
		m_factor = (m_direction < 0.0f) ? 1.0f : 0.0f;
		OnUpdate(m_factor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}
