/*
 * Flies a ship straight along its current forward at a fixed speed for a set time, then returns
 * ESuccess. Init resets the countdown, so each entry into the state gets the full lifetime.
 */
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    class TimedFlyForwards : StateMachineModule.State
    {
        private float speed;
        private float lifetime;
        private float timeout;

        public TimedFlyForwards(string n, string s, string f, float time, float spd)
            : base(n, s, f)
        {
            lifetime = time;
            speed = spd;
        }

        public override void Init(StateMachineModule.StateData data)
        {
            timeout = lifetime;
            base.Init(data);
        }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            // Rebuilds the rotation as an orthonormal basis from the current Forward and Up
            // through a look-at at the origin, then restores the position.
            Matrix matrix = Matrix.CreateLookAt(Vector3.Zero, data.obj.World.Forward, data.obj.World.Up);
            matrix = Matrix.Invert(matrix);
            matrix.Translation = data.obj.World.Translation;
            data.obj.World = matrix;

            data.obj.World *= Matrix.CreateTranslation(data.obj.World.Forward * speed * data.time);

            // E.g. a lifetime of 3 with a time of 1 per call continues twice and succeeds on the
            // third call, and the ship still moves on that last call.
            timeout -= data.time;

            return timeout > 0 ? EProcessType.EContinue : EProcessType.ESuccess;
            
        }
    }
}
