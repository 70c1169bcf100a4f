/*
 * Records two opposing sides as lists of ids. IsEnemy reports true only when the two ids sit on
 * opposite sides, whichever argument order is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpaceShooter
{
    public class WarData
    {
        private List<int>[] armies = new List<int>[2];

        public WarData()
        {
            armies[0] = new List<int>(12);
            armies[1] = new List<int>(12);
        }

        /// <summary>
        /// index must be 0 or 1. The same id can be added more than once, or to both sides.
        /// </summary>
        public void AddToWar(int index, int id)
        {
            armies[index].Add(id);
        }

        /// <summary>
        /// If obj1 is on side 0, only side 1 is checked for obj2, so an id on both sides counts as
        /// side 0. Ids on the same side, or on no side, give false.
        /// </summary>
        public bool IsEnemy(int obj1, int obj2)
        {
            if (armies[0].Contains(obj1))
            {
                if (armies[1].Contains(obj2))
                {
                    return true;
                }
            }
            else if (armies[1].Contains(obj1))
            {
                if (armies[0].Contains(obj2))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
