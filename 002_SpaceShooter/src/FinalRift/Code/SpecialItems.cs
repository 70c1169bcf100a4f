using System;
using System.Collections.Generic;
using System.Linq;
#if !DEMO
using MyFramework;

namespace SpaceShooter
{
    [Serializable]
    public class SpecialItems
    {
        private List<int> original;
        private List<int> available;
        private List<int> purchased;

        public SpecialItems()
        {
            original = new List<int>(6);
            available = new List<int>(6);
            purchased = new List<int>(6);
        }

        public static void useRands(Random rnd)
        {
            int maxIndex = 6;
            for (int ii = 0; ii < maxIndex; ++ii)
            {
                Rand.Int(rnd, 0, maxIndex - 1);
            }
        }

        public SpecialItems(Universe universe, Random rnd)
        {
            available = new List<int>(12);
            for (int ii = 0; ii < 12; ++ii)
            {
                available.Add(ii);
            }
            int target = available.Count / 2;
            while (available.Count > target)
            {
                int index = Rand.Int(rnd, 0, available.Count - 1);
                int system = available[index];
                if ((universe.CurrentSystems[system].status != Types.EStatus.EAlienAttack)
                    && (universe.CurrentSystems[system].status != Types.EStatus.EPirateAttack))
                {
                    available.RemoveAt(index);
                }
            }
            original = available;
            purchased = new List<int>(available.Count);
        }

        public bool SpecialItemExistsIn(int system)
        {
            return available.Contains(system);
        }

        public List<int> Original
        {
            get { return original; }
        }

        public List<int> Available
        {
            get { return available; }
        }

        public List<int> Purchased
        {
            get { return purchased; }
        }
    }
}
#endif
