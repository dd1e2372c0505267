/*
 * Lowers the owning object once every pickup beneath it is tripped. OnReset gathers the direct
 * child objects that carry a pickup component, SetUp can raise them all when the owner rises, and
 * Update polls them each frame while the owner is up and untripped.
 */
using System.Collections.Generic;

namespace Pinball
{
	public class Grouper : PinballComponent
	{
        public bool m_sendChildrenUpOnUp = true;
        List<PinballPickupComponent> m_pickupPBGOs;

        public override void OnReset()
        {
            m_pickupPBGOs = new List<PinballPickupComponent>();
            foreach (PinballGameObject child in PinballGameObjectInstance.ChildPBGOs)
            {
                PinballPickupComponent pickupComponent = child.gameObject.GetComponent<PinballPickupComponent>();
                if (pickupComponent != null)
                {
                    m_pickupPBGOs.Add(pickupComponent);
                }
            }
        }

        public override bool SetUp(bool isUp)
        {
            bool didGoUp = base.SetUp(isUp);
            // Children are raised only when base.SetUp reports that the owner actually went up.
            if (isUp && m_sendChildrenUpOnUp && didGoUp)
            {
                foreach (PinballPickupComponent child in m_pickupPBGOs)
                {
                    child.PinballGameObjectInstance.GoUp();
                }
            }
            return didGoUp;
        }

        void Update()
        {
            if (IsUp 
                && !PinballGameObjectInstance.IsTripped())
            {
                // Counts down from the pickup count and stops at the first untripped pickup, so
                // reaching zero means every pickup is tripped; an empty list never lowers the
                // owner.
                int numOfKidsTripped = m_pickupPBGOs.Count;
                if (numOfKidsTripped > 0 )
                {
                    foreach (PinballPickupComponent child in m_pickupPBGOs)
                    {
                        if (!child.IsTripped())
                            break;
                        numOfKidsTripped--;
                    }
                    if (numOfKidsTripped == 0)
                    {
                        // Disarmed before going down so the owner drops without a trip.
                        PinballGameObjectInstance.OnDisarm();
                        PinballGameObjectInstance.GoDown();
                    }
                }
            }
        }
	}
}
