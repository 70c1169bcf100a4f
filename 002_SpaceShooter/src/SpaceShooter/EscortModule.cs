/*
 * Counts down an escort's remaining time, warps it out during its last 2 seconds, and at expiry
 * marks the owner for removal and sells the purchased escort.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    class EscortModule : ProcessModule
    {
        private WarpMeshModule warpModule = null;
        private LocalObjectives.PurchasedEscort purchasedItem;
        private float timeout;

        public EscortModule(ModuleObject obj, LocalObjectives.PurchasedEscort item, float time,
            WarpMeshModule warpMeshModule) : base(obj) 
        {
            warpModule = warpMeshModule;
            purchasedItem = item;
            timeout = time;
        }

        public float Timeout 
        {
            get { return timeout; }
        }

        /// <summary>
        /// Lets the item be replaced or cleared; with a null item, expiry removes the object
        /// without selling anything.
        /// </summary>
        public LocalObjectives.PurchasedEscort Item 
        {
            set { purchasedItem = value; }
        }


        public override void Process(float time)
        {
            timeout -= time;
            if (timeout < 0)
            {
                owner.Remove = true;
                if (purchasedItem != null)
                    purchasedItem.sell();
                // Cleared so that a later frame past the timeout does not call sell again.
                purchasedItem = null;
            }
            else if (timeout < 2)
            {
                // Called on every frame of the last 2 seconds, not just once.
                warpModule.WarpOut(2);
            }

            base.Process(time);
        }
    }
}
