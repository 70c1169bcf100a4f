/*
 * Holds a single shared LocalGroup, created when the type loads and reached through the static
 * instance field.
 */
using Microsoft.Xna.Framework;
using MyFramework;
using static MyFramework.Gui;

namespace SpaceShooter
{
    class MilitaryLocalGroup : LocalGroup
    {
        public static MilitaryLocalGroup instance = new MilitaryLocalGroup();
    }
}
