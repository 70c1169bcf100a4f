/*
 * Holds one shared list of weapon target modules, reached through the static instance. The List
 * property returns the live list, so callers change it directly.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    class WeaponTargets
    {
        private List<WeaponTargetModule> list = new List<WeaponTargetModule>(12);

        public List<WeaponTargetModule> List
        {
            get { return list; }
        }

        public static WeaponTargets instance = new WeaponTargets();

        public WeaponTargets()
        {

        }
    }

}
