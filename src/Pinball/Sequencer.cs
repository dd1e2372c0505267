/*
 * Lowers the owning object once its watched objects meet the trip rule, which is checked every
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pinball
{
    public class Sequencer : PinballComponent
    {
        public enum TripControlType
        {
            ALL,        // All pbgos must be tripped
            ANY,        // any of the pbgos must be tripped
        }

        public TripControlType m_tripControlType;
        public List<PinballGameObject> m_PBGameObjectsTrips;

        void Update()
        {
            bool doGoDown = false;
            // An empty list never triggers. Example with three objects and one of them tripped:
            // ANY lowers the owner, while ALL waits until all three are tripped.
            if (m_PBGameObjectsTrips.Count > 0)
            {
                int objectsTripped = m_PBGameObjectsTrips.FindAll(r => r.IsTripped()).Count;
                switch (m_tripControlType)
                {
                    case TripControlType.ALL:
                        if (objectsTripped == m_PBGameObjectsTrips.Count)
                        {
                            doGoDown = true;
                        }
                        break;
                    case TripControlType.ANY:
                        if (objectsTripped > 0)
                        {
                            doGoDown = true;
                        }
                        break;
                    default:
                        DebugExt.Error("Illegal trip control type in controller: " + name);
                        break;
                }
            }

            if (doGoDown)
            {
                // Called every frame while the rule holds; PinballGameObject.GoDown acts only when
                // the object is up and not already changing state.
                PinballGameObjectInstance.GoDown();
            }
        }
    }
}
