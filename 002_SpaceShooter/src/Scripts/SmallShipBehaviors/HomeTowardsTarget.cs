/*
 * HomeTowardsPosition is shared steering logic. Each Process asks getDestination for a point,
 * blends the ship's forward partly toward it, can add a sine wobble, rebuilds the orientation and
 * moves forward at speed. Without a destination the ship simply flies straight. HomeTowardsTarget
 * supplies a point offset in a target object's local space and gives up once the target falls
 * behind. FlyTowardsDestination supplies data.destination, slows near it and succeeds within 1
 * unit.
 */
using System;
using MyFramework;


namespace SpaceShooter
{
    class HomeTowardsPosition : StateMachineModule.State
    {
        /// <summary>
        /// Wobble settings; while rotationAmount is 0, no wobble is applied.
        /// </summary>
        protected float rotationAngle = 0;
        protected float rotationAmount = 0;
        protected float rotationSpeed = 0;

        protected float speed;
        protected float maxSpeed;
        protected float turnRate;

        protected bool xPlane = false;
        protected bool yPlane = false;
        /// <summary>
        /// Chooses whether the second wobble axis is Z (true) or X (false).
        /// </summary>
        protected bool zPlane = false;

        public HomeTowardsPosition(string n, string s, string f, float spd, float trn)
            : base(n, s, f)
        {
            maxSpeed = spd;
            speed = spd;
            turnRate = trn;
        }

        /// <summary>
        /// The base version gives no destination, so the ship flies straight ahead.
        /// </summary>
        protected virtual bool getDestination(StateMachineModule.StateData data, ref Microsoft.Xna.Framework.Vector3 pos)
        {
            pos = Microsoft.Xna.Framework.Vector3.Zero;
            return false;
        }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            base.Process(data);

            Microsoft.Xna.Framework.Vector3 pos = Microsoft.Xna.Framework.Vector3.Zero;
            if (getDestination(data, ref pos))
            {
                Microsoft.Xna.Framework.Vector3 ray = pos;
                ray -= data.obj.World.Translation;

                // The distance is kept before normalizing; it decides whether the wobble applies.
                float len = ray.Length();

                ray.Normalize();

                Microsoft.Xna.Framework.Vector3 forward = data.obj.World.Forward;
                forward = ray;
                forward -= data.obj.World.Forward;
                
                // Moves forward a fraction turnRate × time of the way toward the ray; e.g.
                // turnRate 2 and time 0.1 close 20% of the difference in one call.
                forward = data.obj.World.Forward + turnRate * forward * data.time;

                if (rotationAmount != 0)
                {
                    // The phase advances on every call, but the wobble is applied only when the
                    // ship is more than 2 units away, so the final approach is not thrown off. The
                    // Y turn and the Z or X turn use the same angle, sin(phase) × amount.
                    rotationAngle += rotationSpeed * data.time;
                    
                    if(len > 2)
                    {
                        forward = Microsoft.Xna.Framework.Vector3.Transform(forward, Microsoft.Xna.Framework.Matrix.CreateRotationY((float)Math.Sin(rotationAngle) * rotationAmount));

                        if (zPlane)
                            forward = Microsoft.Xna.Framework.Vector3.Transform(forward, Microsoft.Xna.Framework.Matrix.CreateRotationZ((float)Math.Sin(rotationAngle) * rotationAmount));
                        else
                            forward = Microsoft.Xna.Framework.Vector3.Transform(forward, Microsoft.Xna.Framework.Matrix.CreateRotationX((float)Math.Sin(rotationAngle) * rotationAmount));
                    }                   
                }
                
                // Building the look-at at the origin and inverting it gives a pure orientation;
                // the ship's position is then restored.
                Microsoft.Xna.Framework.Matrix m = Microsoft.Xna.Framework.Matrix.CreateLookAt(new Microsoft.Xna.Framework.Vector3(0, 0, 0), forward, data.obj.World.Up);
                m = Microsoft.Xna.Framework.Matrix.Invert(m);
                m.Translation = data.obj.World.Translation;
                data.obj.World = m;

            }
            // The ship moves forward even when there is no destination.
            data.obj.World *= Microsoft.Xna.Framework.Matrix.CreateTranslation(data.obj.World.Forward * speed * data.time);

            return EProcessType.EContinue;
        }
    }

    class HomeTowardsTarget : HomeTowardsPosition
    {
        private Microsoft.Xna.Framework.Vector3 randomPos = Microsoft.Xna.Framework.Vector3.Zero;
        private Microsoft.Xna.Framework.Vector3 targetSpaceOffset = Microsoft.Xna.Framework.Vector3.Zero;

        /// <summary>
        /// Copied into data.target on each Init, so re-entering the state resets the target to this
        /// id.
        /// </summary>
        private int target = -1;

        private bool breakOffIfMiss = true;

        public HomeTowardsTarget(string n, string s, string f, float spd, float trn, int targetId, Microsoft.Xna.Framework.Vector3 targetOffset, bool wibble)
            : base(n, s, f, spd, trn)
        {
            target = targetId;
            targetSpaceOffset = targetOffset;

            if (wibble)
            {
                // The wobble starts at a random phase in [0, π], with an amplitude of 0.015 rad, a
                // rate of 4–6, and each plane flag set half the time.
                rotationAngle = Rand.instance.Float(0, (float)Math.PI);
                rotationAmount = 0.015f;
                rotationSpeed = Rand.instance.Float(4, 6);

                xPlane = Rand.instance.Float() < 0.5f;
                yPlane = Rand.instance.Float() < 0.5f;
                zPlane = Rand.instance.Float() < 0.5f;

            }
        }

        /// <summary>
        /// No wobble and a zero offset, so the ship homes on the target's origin.
        /// </summary>
        public HomeTowardsTarget(string n, string s, string f, float spd, float trn, int targetId)
            : base(n, s, f, spd, trn)
        {
            target = targetId;
        }

        public override void Init(StateMachineModule.StateData data)
        {
            base.Init(data);
            data.target = target;            
        }

        protected override bool getDestination(StateMachineModule.StateData data, ref Microsoft.Xna.Framework.Vector3 pos)
        {
            ModuleObject target = ModuleObject.GetObject(data.target);
            if (target != null)
            {
                // Transforming by the target's world matrix makes the offset follow the target's
                // rotation as well as its position.
                pos = Microsoft.Xna.Framework.Vector3.Transform(targetSpaceOffset, target.World);
                return true;
            }
            return false;
        }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            ModuleObject target = ModuleObject.GetObject(data.target);

            if (target != null)
            {
                Microsoft.Xna.Framework.Vector3 rayToTarget = new Microsoft.Xna.Framework.Vector3(target.World.Translation.X, target.World.Translation.Y, target.World.Translation.Z);
                rayToTarget -= data.obj.World.Translation;
                rayToTarget.Normalize();

                float cosa = Microsoft.Xna.Framework.Vector3.Dot(data.obj.World.Forward, rayToTarget);

                // Once the target is behind the ship (cosa < 0), data.target is cleared so the
                // ship stops turning back toward a pass it has already missed; no code here
                // changes breakOffIfMiss from true.
                if (breakOffIfMiss && cosa < 0)
                {
                    data.target = -1;
                }
            }

            base.Process(data);
            // This state never finishes on its own; it always reports EContinue.
            return EProcessType.EContinue;
        }
    }

    class FlyTowardsDestination : HomeTowardsPosition
    {
        public FlyTowardsDestination(string n, string s, string f, float spd, float trn)
            : base(n, s, f, spd, trn)
        { }

        protected override bool getDestination(StateMachineModule.StateData data, ref Microsoft.Xna.Framework.Vector3 pos)
        {
            pos = data.destination;
            return true;
        }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            // The base call steers and moves the ship first, so the distance test below uses the
            // new position.
            base.Process(data);


            Microsoft.Xna.Framework.Vector3 len = data.destination;
            len -= data.obj.World.Translation;
            float dist = len.Length();

            speed = maxSpeed;

            if (dist < 5)
            {
                len.Normalize();
                float cosa = Microsoft.Xna.Framework.Vector3.Dot(len, data.obj.World.Forward);
                // Within 5 units, speed becomes |cos| × maxSpeed, so the ship slows when it is not
                // lined up; e.g. cos 0.5 gives half speed. The new speed takes effect on the next
                // call.
                speed = Math.Abs(cosa) * maxSpeed;
            }
            
            if(dist < 1)
            {
                return EProcessType.ESuccess;
            }

            return EProcessType.EContinue;

        }
    }
}
