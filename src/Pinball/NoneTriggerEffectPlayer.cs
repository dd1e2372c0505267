using UnityEngine;
using System.Collections.Generic;

namespace Pinball
{
    /// <summary>
    /// Plays effects for named game events (such as "OnFloating", "OnSinking", "OnSetCompleted")
    /// rather than for Trigger contacts. Each event maps to a VfxPlayer effect name, played at this
    /// object's position. Events without an entry play nothing.
    /// </summary>
    public class NoneTriggerEffectPlayer : MonoBehaviour
    {
        [System.Serializable]
        public class EventVfxRecord
        {
            public string m_eventName;
            public string m_vfxName;
        }

        public List<EventVfxRecord> m_eventVfx = new List<EventVfxRecord>();

        public void PlayVfx(string eventName)
        {
            foreach (EventVfxRecord record in m_eventVfx)
            {
                if (record.m_eventName == eventName)
                {
                    MonoSingleton<VfxPlayer>.Instance.Play(record.m_vfxName, transform.position, transform.rotation, null, true);
                }
            }
        }
    }
}
