/*
 * Runs an array of SequenceStep objects, making one Process call per frame, starting once the
 * owner is armed.
 */
using UnityEngine;

namespace Pinball
{
    public class Sequencer2 : PinballComponent
    {
#pragma warning disable 0649 // suppress NULL warnings
        public SequenceStep[] m_upSteps;
#pragma warning restore 0649 // suppress NULL warnings
        public int m_serializedID = 0;
#pragma warning disable 0168 // suppress variable declared but unused
        int m_upStepIndex;
        /// <summary>
        /// Set by OnArm; while true, Update advances the step index every frame.
        /// </summary>
        bool m_isRunning = false;
#pragma warning restore 0168 // suppress variable declared but unused

        public void Start()
        {
            m_upStepIndex = 0;
        }

        void Update()
        {
            if (m_isRunning)
            {
                m_upStepIndex = ProcessStep(m_upSteps, m_upStepIndex);
            }
        }

        int ProcessStep(SequenceStep[] steps, int stepIndex)
        {
            // Minus one marks the sequence as finished, and it stays finished because negative
            // indexes are never processed.
            if (stepIndex == steps.Length)
            {
                stepIndex = -1;
            }
            if (stepIndex >= 0)
            {
                stepIndex = steps[stepIndex].Process(stepIndex);
                // Catches the 999 from GO_TO_END and any jump past the last step, such as
                // GO_TO_NEXT from the final step.
                if (stepIndex >= steps.Length)
                {
                    stepIndex = -1;
                }
            }
            return stepIndex;
        }

        public override void OnArm()
        {
            m_isRunning = true;
        }

    }
}
