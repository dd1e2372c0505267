/*
 * Each frame, moves a duck the launcher has already launched onto this playfield, and can count,
 * retire or return the ducks it holds. A duck counts as on the pond only while it is parented
 * here, has physics enabled and is not slaved.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pinball
{
    public class Playfield : DuckKeeperBase
    {
        private void Update()
        {
            // DuckIsAvailable is true only for a launched duck, and GiveADuck hands that duck out
            // before the one on the ramp, so the ramp duck stays on the launcher.
            if (LauncherInstance.DuckIsAvailable())
            {
                Duck duck = LauncherInstance.GiveADuck(null);
                TakeADuck(duck);
            }
        }

        public int GetAwakeDuckCount()
        {
            int count = 0;
            List<Duck> ducks = GetDucks();
            foreach (Duck duck in ducks)
            {
                if (DuckIsOnThePond(duck))
                {
                    count++;
                }
            }
            return count;
        }

        public bool DuckIsOnThePond(Duck duck)
        {
            return duck.transform.parent == this.transform && duck.PhysicsEnabled && !duck.IsSlaved;
        }

        public void SetDucksToValhalla()
        {
            List<Duck> ducks = GetDucks();
            foreach (Duck duck in ducks)
            {
                duck.OnStartNestingValhalla();
            }
        }

        public void GiveAllDucksToTheBrace()
        {
            // Loops over a copy, so handing each duck over cannot disturb the loop's own list.
            List<Duck> ducks = new List<Duck>(GetDucks());
            foreach (Duck duck in ducks)
            {
                GiveADuck(duck, null);
                BraceInstance.TakeADuck(duck);
            }
        }
    }
}
