using UnityEngine;

namespace Pinball
{
	/// <summary>
	/// Counts down a delay picked from the piece's state. When it ends, the piece drops disarmed,
	/// drops and trips, or goes back up.
	/// </summary>
	public class Timer : PinballComponent
	{
        /// <summary>
        /// This is- per the FSM- a virtual state.  It will transition immediately into "up" state when
        /// another object comes along and presses on it.  The only control that Timers have for their own regime relevates to how long they
        /// will spend in that state, and how long they will stay armed.
        /// </summary>
        public float m_delayBeforeGoingDown;		// time (in seconds) to wait in UpState before sending a trip to others
        public float m_delayBeforeGoingUp;       // time (in seconds) to wait in deactivatedState (down) before rearming
        public float m_delayBeforeTripping;		// time (in seconds) to sit armed before tripping others
        float m_delayTimer = 0.0f;
		public bool m_waitUntilTierTimerStarted = true;			// use this to make timers wait until the tier timer has started

        public override void OnReset()
        {
            base.OnReset();
            m_delayTimer = 0.0f;
        }

        public override bool SetUp(bool isUp)
        {
            bool changedState = base.SetUp(isUp);
            if (changedState)
            {
                // Every real state change restarts the countdown so the right delay can be picked
                // again.
                m_delayTimer = 0.0f;
            }
            return changedState;
        }

        void Update()
        {
            // Gold chips don't work until the timer has been used, so don't do anything if the timer hasn't been started - this allows us to have timers
            // that start rto run after the chip is collected.  That case is that the delay is set and then it starts to run downward once collected.
            if (m_waitUntilTierTimerStarted && !MonoSingleton<GameController>.Instance.TierTimerIsRunning)
            {
				return;
			}
		
			if (PinballGameObjectInstance.StateIsChanging())
			{
				// this is here to wait for objects using the timer (almost always the thing that starts the timer - when it becomes visible).  
				// Technically, they won't start counting down until they are visibly using the timer. (Not just when the machine is timing out).
				return;
			}
			
            // Check if some condition has been met, and start the countDown time appropriately.
            while (m_delayTimer == 0.0f)
            {
                // The first match wins: up-down, then the arm delay, then down-up. The loop runs
                // once and only gives those early breaks.
                if (PinballGameObjectInstance.IsUp
                    && m_delayBeforeGoingDown > 0.0f)
                {
                    m_delayTimer = m_delayBeforeGoingDown;
                    break;
                }
                if (PinballGameObjectInstance.IsArmed()
                    && m_delayBeforeTripping > 0.0f)
                {
                    m_delayTimer = m_delayBeforeTripping;
                    break;
                }
                if (PinballGameObjectInstance.IsDown
                    && m_delayBeforeGoingUp > 0.0f)
                {
                    m_delayTimer = m_delayBeforeGoingUp;
                    break;
                }
                break;
            }

            // Count down if we are counting and time exhausts where it is supposed
            if (m_delayTimer > 0.0f)
            {
                m_delayTimer -= Time.deltaTime;

                if (m_delayTimer <= 0.0f)
                {                  
                    if (PinballGameObjectInstance.IsUp)
                    {
                        // After m_delayBeforeGoingDown the piece drops disarmed, so nothing trips.
                        // After the trip delay it drops armed and trips.
                        if (m_delayBeforeGoingDown > 0.0f)
                        {
                            PinballGameObjectInstance.OnDisarm();
                            PinballGameObjectInstance.GoDown();
                        }
                        else if (m_delayBeforeTripping > 0.0f)
                        {
                            PinballGameObjectInstance.GoDown();
                        }

                    }
                    else if (m_delayBeforeGoingUp > 0.0f)
                    {
                        PinballGameObjectInstance.GoUp();
                    }
                    m_delayTimer = 0.0f;
                }
			}
		}
	}
}
