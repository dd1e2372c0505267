/*
 * Defines one step of a scripted sequence whose Process call does the step's work and returns the
 * index of the step to run next. Waiting steps return the current index until their time or trip
 * condition is met; action steps act on their lists and move on in the same call.
 * ObjectsHaveTripped tests the trip condition over m_pbGameObjects, and GetNextStep turns a
 * navigation type into an index, with 999 standing for past the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pinball
{
	[System.Serializable]
	public class SequenceStep : ScriptableObject
	{
        public enum StepType
        {
            WAIT_FOR_TIME,
            WAIT_FOR_TRIPS,
            IF_TRIPS,
            GO_TO,
            SET_STATES,
            SET_ACTIVE
        }

        public enum TripControlType
        {
            ALL,
            NOT_ALL,
            ANY,
            NONE
        }
        
		public enum NavigationType
		{
			GO_TO_NEXT,
			GO_TO_START,
			GO_TO_END,
			GO_TO_STEP
		}
        public StepType m_type;
        public float m_timeDelay;
        public PinballGameObject.PinballState m_targetState = PinballGameObject.PinballState.DOWN;
        public bool m_targetActive = true;
        public NavigationType m_navigationType;
        public int m_nextStepNumber;
        public TripControlType m_tripControlType;
        public List<PinballGameObject> m_pbGameObjects;
		public List<GameObject> m_gameObjects;
        /// <summary>
        /// Zero means no wait is in progress. WAIT_FOR_TIME sets it on its first call and clears it
        /// on leaving, and Init clears it too.
        /// </summary>
        float m_endOfDelayTime;


		public SequenceStep()
		{
            m_type = StepType.WAIT_FOR_TIME;
            m_timeDelay = 0.0f;
			// DON'T ADD ANY DEFAULTS TO m_pbGameObjects and m_gameObjects
			// YOU WILL FREAK AND WASTE A DAY TRYING TO FIGURE OUT WHY YOU CONNECTIONS BROKE
            m_tripControlType = TripControlType.ALL;
            m_pbGameObjects = new List<PinballGameObject>();
			m_gameObjects = new List<GameObject>();
            m_navigationType = NavigationType.GO_TO_NEXT;
		}

        public void Init()
        {
            m_endOfDelayTime = 0.0f;
        }

        public int Process(int currentStep)
        {
            int returnCode = currentStep;
            switch (m_type)
            {
                case StepType.WAIT_FOR_TIME:
                    // Example: a 2 second delay first processed at time 10 sets the end to 12, and
                    // the step advances on the first call at or after 12; a zero delay advances in
                    // the same call.
                    if (m_endOfDelayTime == 0.0f)
                    {
                        m_endOfDelayTime = Time.time + m_timeDelay;
                    }
                    if (m_endOfDelayTime <= Time.time)
                    {
                        returnCode = GetNextStep(currentStep, m_navigationType);
                        // Clearing the end time lets the same step wait its full delay again if
                        // the sequence loops back to it.
                        m_endOfDelayTime = 0.0f;
                    }
                    break;
                case StepType.WAIT_FOR_TRIPS:
                    if (ObjectsHaveTripped())
                    {
                        returnCode = GetNextStep(currentStep, m_navigationType);
                    }
                    break;
                case StepType.IF_TRIPS:
                    // Branch: when the condition holds it follows m_navigationType, otherwise it
                    // falls through to the next step.
                    returnCode = GetNextStep(currentStep, ObjectsHaveTripped() ? m_navigationType : NavigationType.GO_TO_NEXT);
                    break;
                case StepType.SET_STATES:
                    foreach (PinballGameObject pbgo in m_pbGameObjects)
                    {
                        if (m_targetState == PinballGameObject.PinballState.UP)
                        {
                            pbgo.GoUp();
                        }
                        else if (m_targetState == PinballGameObject.PinballState.DOWN)
                        {
                            pbgo.GoDown();
                        }
                        else
                        {
                            // A NONE target state only logs an error; the step still advances
                            // below.
                            DebugExt.Error("Illegal target state in 'set states' as part of a sequencer");
                        }
                    }
                    returnCode = GetNextStep(currentStep, m_navigationType);
                    break;
				case StepType.SET_ACTIVE:
					foreach (GameObject go in m_gameObjects)
					{
						go.SetActive(m_targetActive);
					}
					returnCode = GetNextStep(currentStep, m_navigationType);
					break;
                case StepType.GO_TO:
                    // Always jumps to step 0, whatever m_navigationType is set to.
                    returnCode = GetNextStep(currentStep, NavigationType.GO_TO_START);
                    break;
            }

            return returnCode;
        }

        bool ObjectsHaveTripped()
        {
            bool objectsHaveTripped = false;
            // An empty list gives false for every control type, even NONE, so a WAIT_FOR_TRIPS
            // step with no objects never advances.
            if (m_pbGameObjects.Count > 0)
            {
                // Example with three objects, two of them tripped: ALL is false, NOT_ALL true, ANY
                // true, NONE false.
                int objectsTripped = m_pbGameObjects.FindAll(r => r.IsTripped()).Count;
                switch (m_tripControlType)
                {
                    case TripControlType.ALL:
                        objectsHaveTripped = (objectsTripped == m_pbGameObjects.Count);
                        break;
                    case TripControlType.NOT_ALL:
                        objectsHaveTripped = (objectsTripped < m_pbGameObjects.Count);
                        break;
                    case TripControlType.ANY:
                        objectsHaveTripped = (objectsTripped > 0);
                        break;
                    case TripControlType.NONE:
                        objectsHaveTripped = (objectsTripped == 0);
                        break;
                    default:
                        DebugExt.Error("Illegal trip control type in sequence step: ");
                        break;
                }
            }
            return objectsHaveTripped;
        }

        int GetNextStep(int currentStep, SequenceStep.NavigationType navType)
        {
            int nextStep = currentStep + 1;
            switch (navType)
            {
                case NavigationType.GO_TO_START:
                    nextStep = 0;
                    break;
                case NavigationType.GO_TO_END:
                    // Sequencer2 ends the run at any index at or beyond the step count, so this
                    // ends every array of fewer than 999 steps.
                    nextStep = 999;
                    break;
                case NavigationType.GO_TO_NEXT:
                    break;
                case NavigationType.GO_TO_STEP:
                    // Not range-checked here; in Sequencer2 an index at or past the end, or below
                    // zero, stops the sequence.
                    nextStep = m_nextStepNumber;
                    break;
                default:
                    DebugExt.Error("Illegal NavigationType as part of a sequencer");
                    break;
            }
            return nextStep;
        }
    }
}
