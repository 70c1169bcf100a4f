/*
 * Estimates the owner's velocity each frame from the change in world position divided by the
 * elapsed time. For example, a move of 3 units over 0.5 gives 6 units per time unit.
 */
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    class VelocityModule : ProcessModule
    {
        Vector3 lastPos = Vector3.Zero;
        Vector3 velocity = Vector3.Zero;

        public VelocityModule(ModuleObject obj):base(obj)
        {
        }

        public Vector3 Velocity
        {
            get { return velocity; }
        }

        public override void Init()
        {
            base.Init();
            // Seeding from the current position keeps the first Process from measuring the jump
            // from the origin.
            lastPos = owner.World.Translation;
        }

        public override void Process(float time)
        {
            base.Process(time);

            Vector3 pos = owner.World.Translation;

            velocity = pos;
            velocity -= lastPos;
            // A zero time step would make the components infinite or NaN.
            velocity /= time;

            lastPos = pos;
        }
    }
}
