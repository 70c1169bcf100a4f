/*
 * Modules tying ships to bounty objectives. The radar module turns an object red whenever any
 * purchased objective names it as a bounty target. BountyModule registers its template with
 * LocalObjectives on Init and reports a kill on death. TimedBountyModule removes its owner after a
 * set time, spawns debris and reports the bounty as claimed by the main ship.
 */
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    // Bounty Radar Module
    class BountyRadarModule : RadarModule
    {
        public BountyRadarModule(ModuleObject obj, Color col)
            : base(obj, col)
        {
        }

        /// <summary>
        /// Scans every purchased objective on each call, so each color query pays for a full pass.
        /// </summary>
        private bool isTarget()
        {
            foreach (LocalObjectives.PurchasedItem item in PersistentData.instance.Objectives)
            {
                if (item.isBountyTarget(owner.Id))
                {
                    return true;
                }
            }
            return false;
        }

        public override Color TintColor
        {
            get
            {
                if (isTarget())
                {
                    return Color.Red;
                }
                return base.TintColor;
            }
        }

        public override Color Color
        {
            get
            {
                if (isTarget())
                {
                    return Color.Red;
                }
                return base.Color;
            }
        }
    }


    class BountyModule : DeathModule
    {
        BountyTemplate template;

        /// <summary>
        /// Defaults to the owner's id, but IdToPass can redirect the death report to another id.
        /// </summary>
        protected int idToPass;

        public BountyModule(ModuleObject obj):base(obj)
        {
            idToPass = obj.Id;
        }

        public override void Init()
        {
            base.Init();
            // Template must be assigned before Init for the bounty to be registered; without it,
            // Init only does the base work.
            if (template != null)
            {
                LocalObjectives.instance.addBounty(owner.Id, template);
            }
        }

        public BountyTemplate Template
        {
            set { template = value; }
        }

        public int IdToPass
        {
            set { idToPass = value; }
        }

        public override void Dead(int source)
        {
            base.Dead(source);
            LocalObjectives.instance.checkBounty(idToPass,  source);
        }
    }

    class TimedBountyModule : TimedRemovalModule
    {
        int idToPass;

        public TimedBountyModule(ModuleObject obj, int id, float time)
            : base(obj, time)
        {
            idToPass = id;
        }

        protected override void timedOut()
        {
            base.timedOut();

            // Makes this module's scene active only for the debris creation, then clears it again.
            Scene.activeScene = scene;

            ObjectFactory.instance.CreateShipDebrisCloud(owner.World, Vector3.Zero * 0.005f, true);

            Scene.activeScene = null;

            // The timeout is credited to the main ship as if it had made the kill.
            LocalObjectives.instance.checkBounty(idToPass,  MainShip.instance.Id);
        }
    }
}
