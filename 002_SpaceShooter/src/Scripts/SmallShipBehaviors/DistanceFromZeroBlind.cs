/*
 * State-machine states for small ships that work relative to the world origin: one tests whether a
 * ship is far out and heading away, one turns the ship to face the origin, one picks a random
 * destination, and one moves the ship around a circle centred on the origin. They share work only
 * through StateData: the ship's World matrix, and the data.destination that
 * CreateRandomDestination writes for a later state to read. The ESuccess or EFailure each state
 * returns lets the state machine choose what runs next.
 */
using MyFramework;

namespace SpaceShooter
{
    class DistanceFromZeroBlind : StateMachineModule.State
    {
        /// <summary>
        /// Kept squared so Process can compare against LengthSquared without a square root; e.g.
        /// distance 50 stores 2500.
        /// </summary>
        private float distSqr;

        public DistanceFromZeroBlind(string n, string s, string f, float distance)
            : base(n, s, f)
        {
            distSqr = distance * distance;
        }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            Microsoft.Xna.Framework.Vector3 pos = data.obj.World.Translation;

            // Succeeds only when all three tests pass: the ship's forward points outward
            // (position·forward > 0), it is beyond the given distance from the origin, and it is
            // more than 200 units from the main ship (40000 is 200 squared).
            if (Microsoft.Xna.Framework.Vector3.Dot(pos, data.obj.World.Forward) > 0)
                if (pos.LengthSquared() > distSqr)
                    if (Microsoft.Xna.Framework.Vector3.DistanceSquared(pos, MainShip.instance.World.Translation) > 40000)
                        return EProcessType.ESuccess;
            return EProcessType.EFailure;
        }
    }

    class OrientToZero : StateMachineModule.State
    {
        public OrientToZero(string n, string s, string f)
            : base(n, s, f)
        { }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            Microsoft.Xna.Framework.Vector3 pos = data.obj.World.Translation;
            // Inverting the look-at view matrix yields a world orientation whose Forward points at
            // the origin while keeping the ship's current Up; the translation is then set back to
            // the ship's position.
            Microsoft.Xna.Framework.Matrix m = Microsoft.Xna.Framework.Matrix.CreateLookAt(pos, Microsoft.Xna.Framework.Vector3.Zero, data.obj.World.Up);
            m = Microsoft.Xna.Framework.Matrix.Invert(m);
            m.Translation = pos;
            data.obj.World = m;
            return EProcessType.ESuccess;
        }
    }

    class CreateRandomDestination : StateMachineModule.State
    {
        public CreateRandomDestination(string n, string s, string f)
            : base(n, s, f)
        { }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            // Result is left in data.destination, which FlyTowardsDestination reads as its target
            // point.
            data.destination = Rand.instance.Vector3(-100, 100);
            return EProcessType.ESuccess;
        }
    }

    class CircleLocation : StateMachineModule.State
    {
        private float angle;
        /// <summary>
        /// The constructor always overwrites this default.
        /// </summary>
        private float dist = 110;

        public CircleLocation(string n, string s, string f, float startAngle, float distance)
            : base(n, s, f)
        {
            angle = startAngle;
            dist = distance;
        }

        public override void Init(StateMachineModule.StateData data)
        {
            base.Init(data);
            // Running one Process step during Init places the ship on its circle at once, instead
            // of leaving it wherever it was until the next update; this also advances the angle
            // once.
            Process(data);
        }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            // Translating by dist along X and then rotating about Y puts the ship on a circle of
            // radius dist in the XZ plane; e.g. dist 110 and angle 0 give (110, 0, 0). The ship's
            // previous orientation is discarded.
            Microsoft.Xna.Framework.Matrix m = Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(dist, 0, 0));
            m *= Microsoft.Xna.Framework.Matrix.CreateRotationY(angle);
            data.obj.World = m;

            // The angle grows by 0.01 radians per unit of data.time, so the orbit speed is fixed
            // and does not depend on the radius.
            angle += 0.01f * data.time;
            return base.Process(data);
        }
    }
}
