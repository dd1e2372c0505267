using System.Collections.Generic;
using UnityEngine;

namespace Pinball
{
	/// <summary>
	/// Trips its piece when a collider tagged "Duck" has stayed inside for m_minContactTime on
	/// ENTRY, or has been gone that long on EXIT.
	/// </summary>
	public class Trigger : PinballComponent
	{
        public enum triggerType
        {
            ENTRY,      // only focussed on when duck is going into the trigger
            EXIT        // only focussed on when duck is leaving the trigger (not guaranteed to be reporting within the actual volume of the trigger)
        }

        /// <summary>
        /// This game object goes active when a gold ball collider has entered this trig ger.
        /// </summary>
        public triggerType m_type;
        public float m_minContactTime;      // this is the time in seconds that collisions must stay touching for an exit to be counted an actual exit
        public bool m_facingSideOnly = false;
        private void Awake()
        {
            ChildCollider.AttachChildStayDelegate(transform, OnTriggerStay);
            ChildCollider.AttachChildEnterDelegate(transform, OnCollisionEnter);
            ChildCollider.AttachChildStayDelegate(transform, OnCollisionStay);
        }

        /// <summary>
        /// One record per Duck collider. It fires at most once and is then dropped.
        /// </summary>
        class TriggerRecord
        {
            public bool m_isDeadRecord = false;
            public Collider m_other;
            float m_armTime;
            Trigger m_parent;
            float m_lastTimeInTrigger;

            public TriggerRecord(Collider other, Trigger parent)
            {
                m_other = other;
                m_parent = parent;
                IsWithinTrigger = true;     // implicit by virtue of creation
                m_isDeadRecord = false;
                m_armTime = 0.0f;
                Update();
            }

            public bool IsWithinTrigger {
                get
                {
                    // A collider is still inside if it was seen within Time.maximumDeltaTime, so
                    // one missed stay message does not end contact.
                    return (m_lastTimeInTrigger + Time.maximumDeltaTime >= Time.time);
                }
                set
                {
                    if (value)
                        m_lastTimeInTrigger = Time.time;
                    else
                        m_lastTimeInTrigger = 0.0f;
                }
            }

            public void Update()
            {
                if (! m_isDeadRecord)
                {
                    // The arm time is set once. ENTRY measures from first contact, and EXIT from
                    // the first frame outside; an EXIT collider back inside clears it.
                    if (m_armTime == 0.0f)
                    {
                        if (IsWithinTrigger)
                        {
                            if (m_parent.m_type == triggerType.ENTRY)
                            {
                                m_armTime = Time.time + m_parent.m_minContactTime;
                            }
                        }
                        else if (m_parent.m_type == triggerType.EXIT)
                        {
                            m_armTime = Time.time + m_parent.m_minContactTime;
                        }
                    }
                    else if (IsWithinTrigger && m_parent.m_type == triggerType.EXIT)
                    {
                        m_armTime = 0.0f;
                    }

                    if (m_armTime != 0.0f && m_armTime <= Time.time)
                    {
                        m_armTime = 0.0f;
                        m_parent.TrippedByDuck(m_other);
                        m_isDeadRecord = true;
                    }
                    else if (! IsWithinTrigger && m_parent.m_type == triggerType.ENTRY)
                    {
                        m_isDeadRecord = true;
                    }
                }
            }
        }

        List<TriggerRecord> m_triggerRecords;

        public override void OnReset()
        {
            base.OnReset();
            m_triggerRecords = new List<TriggerRecord>();
        }

        void Update()
        {
            if(m_triggerRecords == null) {
                Debug.Log(name);
                // the records are created in OnReset; nothing to do until it has run
                return;
            }
            
            if (m_triggerRecords.Count > 0)
            {
                foreach(TriggerRecord triggerRecord in m_triggerRecords){
                    triggerRecord.Update();
                }
                
                // Dead records go after the loop, so the list is not changed while it is being
                // iterated.
                m_triggerRecords.RemoveAll(r => r.m_isDeadRecord);
                        
            }
        }

        void OnTriggerStay(Collider other)
        {
            if (other.tag == k_collisionFilterTag)
            {

                // Stays are matched by collider, so one Duck gets one record however many messages
                // arrive.
                TriggerRecord triggerRecord = m_triggerRecords.Find(r => r.m_other == other);
                if (triggerRecord == null)
                {
                    triggerRecord = new TriggerRecord(other, this);
                    m_triggerRecords.Add(triggerRecord);
                }
                triggerRecord.IsWithinTrigger = true;
            }
        }
        void OnCollisionEnter(Collision collision)
        {
            Collider other = collision.collider;
            // -1 lets every collision through unless m_facingSideOnly is set. In that case only
            // contacts with a negative dot product against the local forward axis count.
            float dot = -1.0f;
            if (m_facingSideOnly)
            {
                int count = 0;
                Vector3 averageNormal = Vector3.zero;
                foreach (ContactPoint contact in collision.contacts)
                {
                    count++;
                    averageNormal += contact.normal;
                }
                // Collision.contacts is assumed non-empty. An empty array would give a zero-count
                // division and a NaN normal, which fails the test.
                averageNormal /= count;
                Vector3 normalzAxis = transform.rotation * Vector3.forward;
                dot = Vector3.Dot(averageNormal, normalzAxis);
            }
            if (dot < 0.0f)
            {
                OnTriggerStay(other);
            }
        }

       void OnCollisionStay(Collision collision)
		// for some reason, the triggers are non-rigidbodies and so the trigger won't work if the
		// collider collides with a trigger rather than avoid it - so we never used trigger messages
		// instead, we use a method fired by the child colliders
        {
            OnCollisionEnter(collision);
        }

        // debug function used during development
        void OnMouseDown()
        {
            GameObject debugDuck = GameObject.Find(k_debugDuckName);
            OnTriggerStay(debugDuck.rigidbody.collider);
        }
		
        /// <summary>
        /// Stores the duck on the piece, then starts its drop, which trips it if armed.
        /// </summary>
        public void TrippedByDuck(Collider other)
        {
            SetDuckRefFromCollider(other);
            PinballGameObjectInstance.GoDown();
        }
	}
}
