using UnityEngine;

namespace Pinball
{
    /// <summary>
    /// A behaviour added to a PinballGameObject. The piece passes every change to it (the hooks
    /// inherited from PinballBase, no-ops that accept the change unless overridden), and its state
    /// queries read the piece, so subclasses see the piece's state. The queries never call back
    /// into the hooks, so there is no loop between the two.
    /// </summary>
    public abstract class PinballComponent : PinballBase
    {
        // global collision filter (same value as PinballGameObject's)
        protected const string k_collisionFilterTag = "Duck";
        // object that Trigger.OnMouseDown treats as the duck touching it (development only)
        protected const string k_debugDuckName = "DebugDuck";

        private PinballGameObject m_pinballGameObject;

        /// <summary>
        /// The PinballGameObject on the same GameObject, fetched on first use. Null when there is none.
        /// </summary>
        public PinballGameObject PinballGameObjectInstance
        {
            get
            {
                if (m_pinballGameObject == null)
                {
                    m_pinballGameObject = GetComponent<PinballGameObject>();
                }
                return m_pinballGameObject;
            }
        }

        // Marks the duck behind this collider as the one that acted on the piece.
        protected void SetDuckRefFromCollider(Collider other)
        {
            if (PinballGameObjectInstance != null && other != null)
            {
                PinballGameObjectInstance.DuckRef = other.GetComponent<Duck>();
            }
        }

        #region ========================= STATE QUERIES ==============================

        public override bool IsUp
        {
            get { return PinballGameObjectInstance != null && PinballGameObjectInstance.IsUp; }
        }

        public override bool IsDown
        {
            get { return PinballGameObjectInstance != null && PinballGameObjectInstance.IsDown; }
        }

        public override bool IsHiding
        {
            get { return PinballGameObjectInstance != null && PinballGameObjectInstance.IsHiding; }
        }

        public override bool IsArmed()
        {
            return PinballGameObjectInstance != null && PinballGameObjectInstance.IsArmed();
        }

        public override bool IsTripped()
        {
            return PinballGameObjectInstance != null && PinballGameObjectInstance.IsTripped();
        }

        public override int GetTripCounter()
        {
            return (PinballGameObjectInstance != null) ? PinballGameObjectInstance.GetTripCounter() : 0;
        }

        #endregion
    }
}
