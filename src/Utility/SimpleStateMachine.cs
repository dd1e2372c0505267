namespace Utility
{
	/// <summary>
	/// Runs one state handler per Update and passes it the time spent in that state. A state set
	/// before or during an Update is first called with exactly 0 on the next Update, so handlers
	/// can run their entry code under "stateTime == 0f".
	/// </summary>
	public class SimpleStateMachine
	{
		public delegate void StateUpdateHandler(float stateTime);

		private StateUpdateHandler m_currentState;
		private float m_stateTime;
		private float m_deltaTime;
		private bool m_timerReset;

		public SimpleStateMachine(string name)
		{
		}

		public StateUpdateHandler CurrentState
		{
			get { return m_currentState; }
		}

		public float DeltaTime
		{
			get { return m_deltaTime; }
		}

		/// <summary>
		/// null means no state. Setting a state, even the current one, restarts its timer.
		/// </summary>
		public void SetState(StateUpdateHandler newState)
		{
			m_currentState = newState;
			ResetTimer();
		}

		public void ResetTimer()
		{
			m_stateTime = 0f;
			m_timerReset = true;
		}

		public void Update(float deltaTime)
		{
			m_deltaTime = deltaTime;
			if (m_currentState == null)
			{
				return;
			}

			m_timerReset = false;
			m_currentState(m_stateTime);

			// A state (or timer) set inside the handler starts at 0 on the next Update. Otherwise the
			// time advances, and never stays at 0, so entry code runs once even with a zero delta
			// (paused game, two updates in one frame).
			if (!m_timerReset)
			{
				m_stateTime = System.Math.Max(m_stateTime + deltaTime, float.Epsilon);
			}
		}
	}
}
