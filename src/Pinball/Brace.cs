/*
 * Keeps the brace: the ordered row of inactive ducks waiting to be played, with index 0 at the
 * head. At Start each child duck gets the saved DuckInfo for its position and an ID equal to that
 * position. Ducks then move in from the launcher or catcher, move out to other keepers, and can be
 * rotated. Each change sets a one-shot flag that is cleared when BraceChangeFlag is read.
 * GetDuckUIRedrawList uses that flag to hand out the duck list only after a change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pinball
{
    public class Brace : DuckKeeperBase
    {
        public enum ChangeType
        {
            NONE = 0,
            RESET,
            ADD,
            REMOVE,
            ROTATE_UP,
            ROTATE_DOWN
        };
        private ChangeType m_changeType = ChangeType.NONE;

        protected override void Start()
        {
            base.Start();
            InitDucks();
        }

        public void InitDucks()
        {
            int i = 0;
            if (GetDucks() != null)
            {
                foreach (Duck duck in GetDucks())
                {
                    // The saved brace must have at least as many entries as there are ducks here;
                    // entry i goes to the duck at position i.
                    BraceList.DuckInfo duckInfo = Singleton<SaveLoadManager>.Instance.CurrentProfile.Brace.GetDuckInfoByIndex(i);
                    SetDuckInfo(duck, duckInfo);
                    duck.gameObject.SetActive(false);
                    duck.ID = i;
                    ++i;
                }
                BraceChangeFlag = ChangeType.RESET;
            }
        }

        public Duck GetDuckWithID(int ID)
        {
            Duck duck = null;
            List<Duck> ducksList = GetDucks();
            if (ducksList != null)
            {
                duck = ducksList.Find(r => r.ID == ID);
            }
            return duck;
        }

        public void SetDuckInfo(Duck duck, BraceList.DuckInfo info)
        {
            duck.Inventory.Init(info);
        }

        public void RotateDucksDown()
        {
            // Rotating down moves the head duck to the tail. An empty brace is left as it is.
            if (GetDuckCount() == 0)
            {
                return;
            }
            // The base GiveADuck is used, so no REMOVE flag is set. The head is reparented to the
            // brace itself and appended by the override, so [A, B, C] becomes [B, C, A].
            // ROTATE_DOWN is set last so it replaces the ADD that TakeADuck set.
            Duck headDuck = base.GiveADuck(transform);
            TakeADuck(headDuck);
            BraceChangeFlag = ChangeType.ROTATE_DOWN;
            MonoSingleton<TelemetryManager>.Instance.OnTriggerTrip(TelemetryManager.TriggerTypes.ROTATED_DUCKS, string.Empty, 0);
        }

        public void RotateDucksUp()
        {
            // Rotating up moves the tail duck to the front. An empty brace is left as it is.
            if (GetDuckCount() == 0)
            {
                return;
            }
            // The tail is moved to index 0 without being frozen or hidden again: [A, B, C] becomes
            // [C, A, B].
            Duck tailDuck = GiveADuckAtPosition(transform, GetDuckCount() - 1);
            TakeADuckAtPosition(tailDuck, 0);
            BraceChangeFlag = ChangeType.ROTATE_UP;
            MonoSingleton<TelemetryManager>.Instance.OnTriggerTrip(TelemetryManager.TriggerTypes.ROTATED_DUCKS, string.Empty, 0);
        }

        public void TakeADuckFromTheLauncher()
        {
            // The launcher returns null when it is empty, and nothing is added then.
            Duck duck = LauncherInstance.GiveADuck(transform);
            if (duck != null)
            {
                TakeADuck(duck);
            }
        }

        public void TakeADuckFromTheCatcher(Duck duck, bool frontOfBrace)
        {
            // Neither branch freezes the duck, unlike the TakeADuck override.
            if (frontOfBrace)
            {
                TakeADuckAtPosition(duck, 0);
            }
            else
            {
                base.TakeADuck(duck);
            }
            duck.gameObject.SetActive(false);
            BraceChangeFlag = ChangeType.ADD;
        }

        public override void TakeADuck(Duck duck)
        {
            base.TakeADuck(duck);
            FreezeDuck(duck);
            duck.gameObject.SetActive(false);
            BraceChangeFlag = ChangeType.ADD;
        }

        public override Duck GiveADuck(Transform newParent)
        {
            Duck duck = base.GiveADuck(newParent);
            if (duck != null)
            {
                BraceChangeFlag = ChangeType.REMOVE;
            }
            return duck;
        }

        public ChangeType BraceChangeFlag
        {
            get
            {
                // Reading the flag resets it to NONE, so each change is reported to one reader
                // only.
                var changeType = m_changeType;
                m_changeType = ChangeType.NONE;
                return changeType;
            }
            private set { m_changeType = value; }
        }

        public List<Duck> GetDuckUIRedrawList()
        {
            List<Duck> renderList = null;
            // This read uses up the flag; a second call before the next change returns null.
            if (BraceChangeFlag != ChangeType.NONE)
            {
                renderList = GetDucks();
            }
            return renderList;
        }
    }
}
