/*
 * Relays state changes of the owning pinball object to other objects. Depending on m_controlType,
 * a trip, a completed up or a completed down of the owner calls OnControl. OnControl then raises
 * one list of targets, drops a second list without tripping it, and drops a third list so that it
 * trips if armed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pinball
{
	public class Controller : PinballComponent
	{
		/// <summary>
        /// This component changes the state of its one or more target PBGOS when the PBGO that it is
        /// attached to changes state to target state.
		/// </summary>
        public List<PinballGameObject> m_PBGameObjectsSetToUp;
        public List<PinballGameObject> m_PBGameObjectsSetToDown;
        public List<PinballGameObject> m_PBGameObjectsTrip;

        public enum ControlType
        {
            ON_TRIP,
            ON_DOWN,
            ON_UP,
            REMOTE
        }

        public ControlType m_controlType;
        /// <summary>
        /// Zero fires on every control event. Otherwise OnControl acts only when the owner's trip
        /// counter equals this value. For example, 2 with ON_TRIP fires on the second trip since
        /// reset, because the owner counts the trip before notifying its components.
        /// </summary>
        public int m_tripCounterForControl = 0;

        public override void OnTrip()
        {
            if (m_controlType == ControlType.ON_TRIP)
                OnControl();
        }

        public override bool GoUp()
        {
            bool didGo = base.GoUp();
            if (didGo && (m_controlType == ControlType.ON_UP))
                OnControl();
            return didGo;
        }

        public override bool GoDown()
        {
            bool didGo = base.GoDown();
            if (didGo && (m_controlType == ControlType.ON_DOWN))
                OnControl();
            return didGo;
        }

        public void OnControl()
        {
            if (m_tripCounterForControl == 0 || (PinballGameObjectInstance.GetTripCounter() == m_tripCounterForControl))
            {
                foreach (PinballGameObject pbGameObject in m_PBGameObjectsSetToUp)
                {
                    if (pbGameObject != null)
                    {
                        pbGameObject.GoUp();
                    }
                }
                foreach (PinballGameObject pbGameObject in m_PBGameObjectsSetToDown)
                {
                    if (pbGameObject != null)
                    {
                        // Disarming first stops GoDown from calling OnTrip, so these targets drop
                        // without tripping; the trip list below skips this step and trips if
                        // armed.
                        pbGameObject.OnDisarm();
                        pbGameObject.GoDown();
                    }
                }
                foreach (PinballGameObject pbGameObject in m_PBGameObjectsTrip)
                {
                    if (pbGameObject != null)
                    {
                        pbGameObject.GoDown();
                    }
                }
            }
        }
	}
}
