/*
 * Combat states for small ships. FireWeapons checks the current target, falling back to the
 * secondary target when needed, then switches the weapons on and aims them at the target. DogFight
 * runs that step first and fails if no target is left. It also fails and drops the target when the
 * target is more than 200 units away outside an ambush. Otherwise it either steers toward the
 * target (tracking) or weaves with random per-axis turns (avoidance), then moves forward at
 * currentSpeed. DogFight's Init adds the ship to the main ship's RegisteredCombatObjects when the
 * main ship is the target; Deinit removes the ship by id and switches its weapons off.
 */
using MyFramework;
using System;
using System.Collections.Generic;

namespace SpaceShooter
{
    class FireWeapons : StateMachineModule.State
    {
        /// <summary>
        /// Held by reference to the caller's list; null means the ship has no weapons, and each
        /// helper checks for it.
        /// </summary>
        private List<AutoFireWeaponModule> weapons;

        public FireWeapons(string n, string s, string f, List<AutoFireWeaponModule> weaponList)
            : base(n, s, f)
        {
            weapons = weaponList;
        }

        /// <summary>
        /// Activating only sets Active; deactivating also calls StopFiring on each weapon.
        /// </summary>
        protected void activateWeapons(bool active)
        {
            if (weapons != null)
            {
                foreach (AutoFireWeaponModule i in weapons)
                {
                    i.Active = active;
                    if(!active)
                        i.StopFiring();
                }
            }
        }

        /// <summary>
        /// target must be non-null; callers run validateTargets first, which guarantees the id
        /// resolves to an object.
        /// </summary>
        protected void updateWeapons(ModuleObject target)
        {
            if (weapons != null)
            {
                foreach (AutoFireWeaponModule i in weapons)
                {
                    i.TargetPos = target.World.Translation;
                    i.Target = target.Id;
                }
            }
        }

        /// <summary>
        /// A target is invalid when its object no longer exists, or when it is the main ship while
        /// DockedScene.instance is set.
        /// </summary>
        protected bool isTargetValid(int id)
        {
            ModuleObject obj = ModuleObject.GetObject(id);
            if (obj == null)
                return false;
            if (id == MainShip.instance.Id && DockedScene.instance != null)
                return false;
            return true;
        }

        /// <summary>
        /// Falls back to the secondary target once and clears it so it is not used twice; e.g.
        /// target 7 gone and secondary 9 alive gives target 9, secondary -1, and true. If neither
        /// is valid, target becomes -1 and the method returns false.
        /// </summary>
        protected bool validateTargets(StateMachineModule.StateData data)
        {
            if (!isTargetValid(data.target))
            {
                data.target = data.secondaryTarget;
                data.secondaryTarget = -1;
                if (!isTargetValid(data.target))
                {
                    data.target = -1;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// One aiming step that succeeds at once; DogFight reuses it as a per-frame validation and
        /// aiming pass.
        /// </summary>
        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            if (!validateTargets(data))
            {
                return EProcessType.EFailure;
            }

            ModuleObject target = ModuleObject.GetObject(data.target);

            activateWeapons(true);
            updateWeapons(target);

            return EProcessType.ESuccess;
        }
    }

    class DogFight : FireWeapons
    {
        /// <summary>
        /// The same list passed to the base; Process uses it only to test for null when deciding
        /// whether tracking is allowed.
        /// </summary>
        private List<AutoFireWeaponModule> weapons;
        private PickTargetModule pickTargetModule;

        private float speed;
        private float currentSpeed;

        /// <summary>
        /// X, Y and Z each drive one rotation axis in doAvoidance. maxTime starts at zero, but the
        /// first Process call drives every timer to zero or below, so ProcessTimer refills all
        /// three before doAvoidance divides by maxTime.
        /// </summary>
        private Microsoft.Xna.Framework.Vector3 timers = Microsoft.Xna.Framework.Vector3.Zero;
        private Microsoft.Xna.Framework.Vector3 maxTime = Microsoft.Xna.Framework.Vector3.Zero;
        private Microsoft.Xna.Framework.Vector3 torqueValues = Microsoft.Xna.Framework.Vector3.One;
        private float rotSpeed = 1;
        private float turnSpeed = 1;

        /// <summary>
        /// Number of further Process calls during which tracking continues after the condition that
        /// started it has ended.
        /// </summary>
        private int trackingCount;

        public DogFight(string n, string s, string f, List<AutoFireWeaponModule> weaponList, float spd, float turn)
            : base(n, s, f, weaponList)
        {
            weapons = weaponList;
            speed = spd;
            turnSpeed = turn;
            currentSpeed = speed;
        }

        public PickTargetModule PickTargetModule
        {
            set { pickTargetModule = value; }
        }

        public override void Init(StateMachineModule.StateData data)
        {
            base.Init(data);

            // The ship is registered only when it targets the main ship, but Deinit removes it by
            // id in every case.
            if (data.target == MainShip.instance.Id)
            {
                RegisteredCombatObjects.Item item = new RegisteredCombatObjects.Item();
                item.stateMachine = data.stateMachine;
                item.pickTargetModule = pickTargetModule;
                MainShip.instance.RegisteredCombatObjects.List.Add(item);
            }
            // Starting magnitudes only; ProcessTimer replaces each component with a fresh random
            // value and sign whenever its timer expires.
            torqueValues = Rand.instance.Vector3(0.4f, 0.9f);
        }

        public override void Deinit(StateMachineModule.StateData data)
        {
            MainShip.instance.RegisteredCombatObjects.Remove(data.obj.Id);
            activateWeapons(false);
        }

        public void setInfo(float spd, float turn)
        {
            speed = spd;
            currentSpeed = speed;
            turnSpeed = turn;
        }

        /// <summary>
        /// Counts the timer down by time. When it expires, it picks a new duration in [min, max]
        /// and a torque of 0.4–0.9 whose sign is flipped half the time. It returns true on a reset,
        /// though Process ignores the result.
        /// </summary>
        private bool ProcessTimer(ref float timer, ref float maxTime, ref float torque, float time, float min, float max)
        {
            timer -= time;
            if (timer <= 0)
            {
                maxTime = Rand.instance.Float(min, max);
                timer = maxTime;
                torque = Rand.instance.Float(0.4f, 0.9f);
                if (Rand.instance.Float() < 0.5f)
                    torque *= -1;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Each axis turns at a rate scaled by the fraction of its timer still left, so every weave
        /// eases out as its timer runs down. E.g. timer 5 of maxTime 10, torque 0.6 and turnSpeed 2
        /// give 0.6 rad per time unit; the Z axis gets half of that. Premultiplying applies the
        /// rotations in the ship's local frame.
        /// </summary>
        private void doAvoidance(StateMachineModule.StateData data)
        {
            float xt = (timers.X / maxTime.X) * torqueValues.X * turnSpeed;
            float yt = (timers.Y / maxTime.Y) * torqueValues.Y * turnSpeed;
            float zt = (timers.Z / maxTime.Z) * torqueValues.Z * 0.5f * turnSpeed;
            Microsoft.Xna.Framework.Matrix m = Microsoft.Xna.Framework.Matrix.CreateRotationY(yt * data.time);
            m *= Microsoft.Xna.Framework.Matrix.CreateRotationX(xt * data.time);
            m *= Microsoft.Xna.Framework.Matrix.CreateRotationZ(zt * data.time);
            data.obj.World = m * data.obj.World;
        }

        /// <summary>
        /// Slows down only when chasing the main ship. The main ship must be ahead (forward·ray
        /// &gt; 0) and heading the same general way; then currentSpeed drops to its speed, unless
        /// this ship is already slower. Process restores full speed every frame before this is
        /// called.
        /// </summary>
        private void matchSpeed(StateMachineModule.StateData data, ModuleObject target, Microsoft.Xna.Framework.Vector3 rayToTarget)
        {
            if (target.Id == MainShip.instance.Id)
            {
                float pdot = Microsoft.Xna.Framework.Vector3.Dot(data.obj.World.Forward , rayToTarget);

                if (pdot > 0.0f)
                {
                    pdot = Microsoft.Xna.Framework.Vector3.Dot(data.obj.World.Forward, target.World.Forward);
                    if (pdot > 0)
                    {
                        if (speed >= MainShip.instance.CurrentSpeed)
                        {
                            currentSpeed = MainShip.instance.CurrentSpeed;
                        }
                    }
                }
            }
        }

        private void doTracking(StateMachineModule.StateData data, ModuleObject target, Microsoft.Xna.Framework.Vector3 rayToTarget, float distToTarget)
        {
            // Within 10 units the aim point moves up the target's Up axis by (1 − dist/10); e.g.
            // dist 4 aims 0.6 units above the target, so the ship passes over it instead of into
            // it.
            float minDist = 10;
            if (distToTarget < minDist)
            {
                float mod = 1;

                Microsoft.Xna.Framework.Vector3 vtpos = target.World.Translation;
                vtpos += target.World.Up * mod * (1 - distToTarget / minDist);
                rayToTarget = vtpos;
                rayToTarget -= data.obj.World.Translation;
                rayToTarget.Normalize();
            }

            matchSpeed(data, target, rayToTarget);

            // Blends forward toward the ray: F + rotSpeed·time·(ray − F), so the ship turns a
            // little each frame instead of snapping onto the target.
            Microsoft.Xna.Framework.Vector3 forward = rayToTarget;
            forward -= data.obj.World.Forward;
            
            forward = data.obj.World.Forward + rotSpeed * forward * data.time;
            Microsoft.Xna.Framework.Matrix m = Microsoft.Xna.Framework.Matrix.Identity;

            // Adds a small roll from the Z timer fraction, with its sign taken from
            // torqueValues.Z; the local variable named timers shadows the field, so the field is
            // read through this.timers.
            if (currentSpeed > 0)
            {
                float timers = 0.01f;

                if (torqueValues.Z < 0)
                    timers *= -1;

                m = Microsoft.Xna.Framework.Matrix.CreateRotationZ((this.timers.Z / maxTime.Z) * timers);
            }
            // The look-at matrix is built at the origin, so its inverse gives only an orientation;
            // the ship's position is then put back.
            m *= Microsoft.Xna.Framework.Matrix.Invert(Microsoft.Xna.Framework.Matrix.CreateLookAt(new Microsoft.Xna.Framework.Vector3(0, 0, 0), forward, data.obj.World.Up));

            m.Translation = data.obj.World.Translation;
            data.obj.World = m;
        }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            // The base call can replace the target with the secondary one, so the target is
            // fetched again afterwards.
            if (base.Process(data) == EProcessType.EFailure)
                return EProcessType.EFailure;

            ModuleObject target = ModuleObject.GetObject(data.target);

            // The timers advance even while tracking, so avoidance resumes partway through a weave
            // rather than restarting it.
            ProcessTimer(ref timers.X, ref maxTime.X, ref torqueValues.X, data.time, 5, 15);
            ProcessTimer(ref timers.Y, ref maxTime.Y, ref torqueValues.Y, data.time, 5, 15);
            ProcessTimer(ref timers.Z, ref maxTime.Z, ref torqueValues.Z, data.time, 5, 10);
            
            Microsoft.Xna.Framework.Vector3 rayToTarget = new Microsoft.Xna.Framework.Vector3(target.World.Translation.X, target.World.Translation.Y, target.World.Translation.Z);

            rayToTarget -= data.obj.World.Translation;
            float dist = rayToTarget.Length();

            // Outside an ambush, a target farther than 200 units is dropped: pickTargetModule is
            // told to break off, data.target becomes -1, and the state fails.
            if (!PersistentData.instance.Ambush && dist > 200)
            {
                if (pickTargetModule != null)
                    pickTargetModule.BreakOffAttack(target.Id);

                data.target = -1;
                return EProcessType.EFailure;
            }

            // Normalized only after its length has been taken as the distance.
            rayToTarget.Normalize();

            updateWeapons(target);
            // Objectives are never tracked; the ship keeps weaving around them.
            bool isObjective = (SystemObjectiveScene.IsObjective(data.target)
                              || PersistentData.instance.IsObjective(data.target)
                              || (DragonPickTargetModule.instance != null && target.Id == DragonPickTargetModule.instance.Owner.Id));

            // cosa > 0 means the target is in front of this ship; a high cosb means the target is
            // heading away along the line from this ship.
            float cosa = Microsoft.Xna.Framework.Vector3.Dot(rayToTarget, data.obj.World.Forward);
            float cosb = Microsoft.Xna.Framework.Vector3.Dot(rayToTarget, target.World.Forward);

            activateWeapons(true);
            // Reset every frame so a slow-down from matchSpeed lasts only as long as its
            // conditions hold.
            currentSpeed = speed;

            if (trackingCount > 0)
            {
                trackingCount--;
            }

            // Tracking starts when the target is far (over 15), heading away (cosb > 0.7) or in
            // front (cosa > 0). Setting trackingCount to 20 then keeps tracking for 19 more calls
            // after the condition ends, because the count is decremented before it is checked.
            bool stopAvoid = (dist > 15 || cosb > 0.7f || cosa > 0);

            bool processAvoid = true;

            // A ship with no weapon list never tracks and always uses avoidance.
            if (!isObjective && weapons != null)
            {
                if (trackingCount > 0 || stopAvoid)
                {
                    doTracking(data, target, rayToTarget, dist);
                    processAvoid = false;
                    if (stopAvoid)
                    {
                        trackingCount = 20;
                    }
                }
            }

            if (processAvoid)
                doAvoidance(data);

            // Forward motion is applied after turning, using currentSpeed as possibly lowered by
            // matchSpeed; EContinue keeps this state running.
            data.obj.World *= Microsoft.Xna.Framework.Matrix.CreateTranslation(data.obj.World.Forward * currentSpeed * data.time);

            return EProcessType.EContinue;
        }

    }
}
