using UnityEngine;

namespace Pinball
{
    /// <summary>
    /// Common face of the table pieces: the state queries and the change hooks. PinballGameObject
    /// keeps the real state; PinballComponent answers from it. The defaults keep nothing: no state,
    /// and every change is accepted.
    /// </summary>
    public abstract class PinballBase : MonoBehaviour
    {
        #region ========================= CHANGE OF STATE ==============================

        public virtual void OnReset()
        {
        }

        // true when the change was accepted
        public virtual bool SetUp(bool isUp)
        {
            return true;
        }

        public virtual bool GoUp()
        {
            return true;
        }

        public virtual bool GoDown()
        {
            return true;
        }

        public virtual void OnResetPosition()
        {
        }

        public virtual void OnClearTrip()
        {
        }

        public virtual void OnArm()
        {
        }

        public virtual void OnDisarm()
        {
        }

        public virtual void OnTrip()
        {
        }

        public virtual void OnHidden()
        {
        }

        public virtual void OnShown()
        {
        }

        #endregion

        #region ========================= STATE QUERIES ==============================

        public virtual bool IsUp
        {
            get { return false; }
        }

        public virtual bool IsDown
        {
            get { return false; }
        }

        public virtual bool IsHiding
        {
            get { return false; }
        }

        public virtual bool IsArmed()
        {
            return false;
        }

        public virtual bool IsTripped()
        {
            return false;
        }

        public virtual int GetTripCounter()
        {
            return 0;
        }

        #endregion
    }
}
