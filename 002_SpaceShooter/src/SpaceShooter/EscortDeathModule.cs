/*
 * Tells the purchased escort it was lost when the escort's object dies, after the base death
 * handling has run.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    class EscortDeathModule : DeathModule
    {
        private LocalObjectives.PurchasedEscort purchasedItem;

        public EscortDeathModule(ModuleObject obj, LocalObjectives.PurchasedEscort item) : base(obj)
        {
            purchasedItem = item;
        }

        public override void Dead(int source)
        {
            base.Dead(source);

            purchasedItem.Lost();
        }
    }
}
