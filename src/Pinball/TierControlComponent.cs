using UnityEngine;
using System.Collections.Generic;



namespace Pinball
{
    public class TierControlComponent : MonoBehaviour
    {
        public float m_launcherWidthScale;

        // For tier timer.
        public float m_tierTime;

        public float m_percentageOfStaged;

        public List<UIDialogBase> m_prePlayTutorialDialogs = null;
        public List<UIDialogBase> m_preReturnTuturialDialogs = null;

        /// <summary>
        /// Unlocked by the player; PlayerEntitlement also returns true for free tiers whatever this
        /// holds.
        /// </summary>
        public bool m_playerEntitlement = false;    // not the tier is free, the player is entitled/unlocked to play it
    
        // tier is not designed to be part of the progressive game loop/arc, has special utility value
        public bool m_tierIsFree = false;

        // for tutorial puzzle tiers
        public int m_mostDucksOnThePond = 1;
   
        public bool PlayerEntitlement
        {
            get
            {
                return m_playerEntitlement || m_tierIsFree;
            }
            set
            {
                m_playerEntitlement = value;
            }
        }
    }
}
