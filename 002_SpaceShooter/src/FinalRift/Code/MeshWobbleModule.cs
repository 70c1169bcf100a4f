/*
 * Rocks one mesh around Z: a quick swing to a random angle, then a straight ease back to zero over
 * 0.75 seconds.
 */
using MyFramework;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    class MeshWobbleModule : MeshUpdateModule
    {
        float timeout;
        float angle;
        float dest;
        bool initial = true;

        public MeshWobbleModule(ModuleObject obj, MeshesModule mod, int modelIndex, int meshIndex)
            : base(obj, mod, modelIndex, meshIndex)
        {
            // Starts inactive, and `Wobble` switches it on.
            Active = false;
        }

        public void Wobble()
        {
            // A call made while a wobble is running does nothing, so wobbles never restart in
            // mid-swing.
            if (!Active)
            {
                Active = true;
                dest = Rand.instance.Float(-MathHelper.PiOver4, MathHelper.PiOver4);
                // Limits become ±3π/8, which is ±67.5 degrees.
                dest *= 1.5f;
                initial = true;
            }
        }

        public override void Process(float time)
        {
            if (initial)
            {
                bool test = false;
                if (angle < dest)
                {
                    // Turns at 5π rad/s; with a frame of 0.05 s the step is π/4, so a target of
                    // π/4 from zero is reached in one frame.
                    angle += (MathHelper.Pi * 5f * time);
                    test = (angle >= dest);
                }
                else
                {
                    angle -= (MathHelper.Pi * 5f * time);
                    test = (angle <= dest);
                }
                if (test)
                {
                    // The angle is snapped to the target so it never overshoots, and the 0.75 s
                    // return begins.
                    angle = dest;
                    initial = false;
                    timeout = 0.75f;
                }
            }
            else
            {
                timeout -= time;
                if (timeout < 0f)
                {
                    Active = false;
                    timeout = 0f;
                }
                // The angle falls linearly: halfway through the return it is dest/2. When the
                // timer runs out it is clamped to 0, so the mesh ends at rest.
                angle = dest * (timeout / 0.75f);
            }
            base.Process(time);
        }

        protected override Matrix getMatrix(float time)
        {
            Matrix trans;
            trans = Matrix.CreateRotationZ(angle);
            return trans;
        }
    }
}
