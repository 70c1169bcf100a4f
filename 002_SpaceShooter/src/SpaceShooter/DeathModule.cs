/*
 * On death, the debris variant spawns small ship debris from the owner's world matrix and current
 * velocity. The base Dead does nothing.
 */
using MyFramework;

namespace SpaceShooter
{
    class DeathModule : Module
    {
        public DeathModule(ModuleObject obj)
            : base(obj)
        {
        }
        public virtual void Dead(int source)
        {
        }
    }
    class DebrisModule : DeathModule
    {
        private VelocityModule velocityModule;
        public DebrisModule(ModuleObject obj, VelocityModule velocity)
            : base(obj)
        {
            velocityModule = velocity;
        }

        public override void Dead(int source)
        {
            base.Dead(source);
            // Debris is created while this module's scene is the active scene, and the active
            // scene is reset to null afterwards.
            Scene.activeScene = scene;
            ObjectFactory.instance.CreateSmallShipDebris(owner.World, velocityModule.Velocity);
            Scene.activeScene = null;
        }
    }
}
