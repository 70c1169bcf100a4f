/*
 * A module counts down and, each time the countdown runs out, creates maxShots ships at its
 * owner's world matrix, passing MainShip's Id to the factory. The subclass changes only which
 * factory call creates each ship.
 */
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    // launches the big ship's fighters at the player while active (switched on when it is attacked)
    class ShipLauncher : ProcessModule
    {
        private float launchTime = WeaponTemplate.ShipLauncherTemplate.rechargeTimeout;

        public ShipLauncher(ModuleObject obj) : base(obj)
        {
        }

        public override void Process(float time)
        {
            // The countdown starts at rechargeTimeout, so the first wave comes one full timeout
            // after creation. It is reset to the timeout instead of adding the timeout to the
            // remainder, so any overshoot in a long frame is dropped.
            launchTime -= time;
            if (launchTime > 0)
            {
                return;
            }
            launchTime = WeaponTemplate.ShipLauncherTemplate.rechargeTimeout;

            // The factory calls run with SpaceScene.spaceScene as the active scene, which is set
            // to null afterwards instead of being restored to its earlier value.
            Scene.activeScene = SpaceScene.spaceScene;
            for (int i = 0; i < WeaponTemplate.ShipLauncherTemplate.maxShots; i++)
            {
                launch(owner.World);
            }
            Scene.activeScene = null;
        }

        /// <summary>
        /// This is the override point; the base version creates a military ship at the current
        /// progression level with the current system's government.
        /// </summary>
        protected virtual void launch(Matrix world)
        {
            ObjectFactory.instance.CreateMilitaryShip(world, MainShip.instance.Id, 0.0f, false,
                PersistentData.instance.GetProgressionDependantLevel(),
                Universe.instance.getCurrentSystemInCurrentCluster().government, null);
        }
    }

    // the alien mothership launches alien ships
    class AlienShipLauncher : ShipLauncher
    {
        public AlienShipLauncher(ModuleObject obj) : base(obj)
        {
        }

        protected override void launch(Matrix world)
        {
            ObjectFactory.instance.CreateAlienSmallShip(world, MainShip.instance.Id, true, 0.0f);
        }
    }
}
