/*
 * Flies a ship along a random curve for a random time, turning at constant random yaw and pitch
 * rates and moving forward at a fixed speed. It returns ESuccess once the time is used up, so the
 * state machine can move on.
 */
using MyFramework;

namespace SpaceShooter
{
    class FollowRandomCurve : StateMachineModule.State
    {
        private float speed;
        private float totalTime;
        private Microsoft.Xna.Framework.Vector3 torqueValues = Microsoft.Xna.Framework.Vector3.One;
        private Microsoft.Xna.Framework.Vector2 curveTime = Microsoft.Xna.Framework.Vector2.Zero;
        private float turnSpeed = 1;

        public FollowRandomCurve(string n, string s, string f, float spd, float turn, Microsoft.Xna.Framework.Vector2 time)
            : base(n, s, f)
        {
            speed = spd;
            turnSpeed = turn;
            curveTime = time;
        }

        public override void Init(StateMachineModule.StateData data)
        {         
            base.Init(data);
            // The duration is drawn from [curveTime.X, curveTime.Y] once per Init and stays fixed
            // while the state runs.
            totalTime = Rand.instance.Float(curveTime.X, curveTime.Y);

            // Magnitudes are 0.4–0.9, and X and Y are each negated half the time; the Z component
            // is never read.
            torqueValues = Rand.instance.Vector3(0.4f, 0.9f);
            if (Rand.instance.Float() < 0.5f)
                torqueValues.X *= -1;
            if (Rand.instance.Float() < 0.5f)
                torqueValues.Y *= -1;
        }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            // Time is subtracted before the check, so the final call returns ESuccess without
            // turning or moving the ship.
            totalTime -= data.time;
            if (totalTime > 0)
            {
                float xt = torqueValues.X * turnSpeed;
                float yt = torqueValues.Y * turnSpeed;
                Microsoft.Xna.Framework.Matrix m = Microsoft.Xna.Framework.Matrix.CreateRotationY(yt * data.time);
                m *= Microsoft.Xna.Framework.Matrix.CreateRotationX(xt * data.time);
                // Premultiplying applies the turn in the ship's local frame.
                data.obj.World = m * data.obj.World;

                data.obj.World *= Microsoft.Xna.Framework.Matrix.CreateTranslation(data.obj.World.Forward * speed * data.time);

                return EProcessType.EContinue;
            }

            return EProcessType.ESuccess;
        }
    }
}
