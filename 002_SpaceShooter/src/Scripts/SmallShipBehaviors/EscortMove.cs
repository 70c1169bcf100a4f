/*
 * Moves an escort ship forward at a constant speed while pitching and rolling it slightly with two
 * sine waves, so its path weaves a little. It always returns EContinue and ignores the base
 * Process result.
 */
using System;
using MyFramework;

namespace SpaceShooter
{
    class EscortMove : StateMachineModule.State
    {
        private float speed;
        private Microsoft.Xna.Framework.Vector3 angles = Microsoft.Xna.Framework.Vector3.Zero;

        public EscortMove(string n, string s, string f, float spd)
            : base(n, s, f)
        {
            speed = spd;

        }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            base.Process(data);

            // The X and Z phases advance at different rates (0.125 and 0.175) so the two wobbles
            // do not line up. The per-call rotations peak at 0.0012 and 0.00175 radians and are
            // premultiplied, so they act in the ship's local frame.
            angles.X += data.time * 0.125f;
            angles.Z += data.time * 0.175f;
            float rotAmountX = (float)Math.Sin(angles.X) * 0.0012f;
            float rotAmountZ = (float)Math.Sin(angles.Z) * 0.00175f;
            data.obj.World = Microsoft.Xna.Framework.Matrix.CreateRotationX(rotAmountX) * Microsoft.Xna.Framework.Matrix.CreateRotationZ(rotAmountZ) * data.obj.World;

            data.obj.World *= Microsoft.Xna.Framework.Matrix.CreateTranslation(data.obj.World.Forward * speed * data.time);
            return EProcessType.EContinue;
        }
    }
}
