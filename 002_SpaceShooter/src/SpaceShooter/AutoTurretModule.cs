/*
 * Lets turrets find targets automatically. Each target module adds itself to a shared static list
 * on Init and removes itself on Deinit. On every Process call, a turret scans that list and picks
 * the nearest target of its own kind that is in range, passes shouldAttack and lies inside the
 * weapon's firing arc. It then hands that target's id and position to its AutoFireWeaponModule.
 * Subclasses narrow the choice through shouldAttack, and a target can only be picked once it has
 * been alive for more than 0.25 seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using MyFramework;

using System.Xml.Serialization;


namespace SpaceShooter
{
    /// <summary>
    /// Marks its owner as something turrets may shoot at, tagged with the kind of turret that may
    /// attack it.
    /// </summary>
    class AutoTurretTargetModule : MyFramework.ProcessModule
    {
        public enum EType
        {
            eShip,
            eMissile,
            eMine
        };
        /// <summary>
        /// The type passed here is final, because nothing else writes the field after construction.
        /// </summary>
        public AutoTurretTargetModule(ModuleObject obj, EType t)
            : base(obj)
        {
            type = t;
        }
        /// <summary>
        /// Registration makes the owner visible to every AutoTurretModule. Init and Deinit must be
        /// paired, or a stale entry stays in the shared list and is still scanned.
        /// </summary>
        public override void Init()
        {
            base.Init();
            list.Add(this);
        }
        public override void Deinit()
        {
            base.Deinit();
            list.Remove(this);
        }
        

        /// <summary>
        /// aliveTimer starts at zero on construction and only grows, so it measures time processed
        /// since the module was created.
        /// </summary>
        public override void Process(float time)
        {
            base.Process(time);
            aliveTimer += time;
        }
        /// <summary>
        /// Needs both an exact type match and the grace period to have passed. For example, after
        /// three Process(0.1f) calls aliveTimer is 0.3, so the check passes. After two calls it is
        /// 0.2, so the check fails.
        /// </summary>
        public bool canAttack(EType otherType)
        {
            return otherType == type && aliveTimer > 0.25f;
        }

        static public List<AutoTurretTargetModule> List
        {
            get
            {
                return list;
            }
        }
        public EType Type { get { return type; } }
        /// <summary>
        /// One list is shared by all target modules and by every turret's scan. The 12 is only the
        /// starting capacity, not a limit.
        /// </summary>
        private static List<AutoTurretTargetModule> list = new List<AutoTurretTargetModule>(12);

        private float aliveTimer;
        private EType type = EType.eMissile;
    }

    internal class AutoTurretModule : MyFramework.ProcessModule
    {
        public AutoTurretModule(ModuleObject obj, AutoFireWeaponModule mod, AutoTurretTargetModule.EType t)
            : base(obj)
        {
            autoFireWeaponModule = mod;
            type = t;
        }        
        
        /// <summary>
        /// Hook for subclasses. The base class accepts every candidate that has already passed the
        /// type, grace-period and range checks.
        /// </summary>
        protected virtual bool shouldAttack(ModuleObject obj)
        {
            return true;
        }

        /// <summary>
        /// Compares squared distances to avoid square roots. With Ranges.Y = 100, a target 90 units
        /// away gives dist 8100, which is below 10000 and so counts as in range. The firing-arc
        /// test runs last and receives the offset from this turret to the target.
        /// </summary>
        public override void Process(float time)
        {
            base.Process(time);
            ModuleObject nearestShip = null;
            Vector3 pos = owner.World.Translation;
            float minDist = float.MaxValue;
            foreach (AutoTurretTargetModule ship in AutoTurretTargetModule.List)
            {
                if (ship.canAttack(type))
                {
                    Vector3 shipPos = ship.Owner.World.Translation;
                    shipPos -= pos;
                    float dist = shipPos.LengthSquared();
                    if (dist < autoFireWeaponModule.Ranges.Y * autoFireWeaponModule.Ranges.Y)
                    {
                        if (shouldAttack(ship.Owner))
                        {
                            if (dist < minDist)
                            {
                                if (autoFireWeaponModule.InFiringArc(shipPos))
                                {
                                    minDist = dist;
                                    nearestShip = ship.Owner;
                                }
                            }
                        }
                    }

                }
            }
            // When no candidate qualifies, the weapon keeps whatever target and position it had
            // before.
            if (null != nearestShip)
            {
                currentTarget = nearestShip.Id;
                autoFireWeaponModule.Target = nearestShip.Id;
                autoFireWeaponModule.TargetPos = nearestShip.World.Translation;
            }
        }

        private AutoFireWeaponModule autoFireWeaponModule;
        private AutoTurretTargetModule.EType type = AutoTurretTargetModule.EType.eMissile;
        private int currentTarget = -1;
    };

    /// <summary>
    /// Fires only at ships that its state machine has chosen as the primary or secondary target.
    /// </summary>
    class AntiShipAutoTurretModule : AutoTurretModule
    {
        public AntiShipAutoTurretModule(ModuleObject obj, AutoFireWeaponModule mod, StateMachineModule sm) : base(obj, mod, AutoTurretTargetModule.EType.eShip)
        {
            stateMachine = sm;
        }
        /// <summary>
        /// A ship in range is accepted only if its id equals one of the two target ids held in the
        /// state machine's data.
        /// </summary>
        protected override bool shouldAttack(ModuleObject obj)
        {
            if (base.shouldAttack(obj))
            {
                if (stateMachine.Data.target == obj.Id || stateMachine.Data.secondaryTarget == obj.Id)
                {
                    return true;
                }
            }

            return false;
        }
        private StateMachineModule stateMachine;
    };

    class AntiMissileAutoTurretModule : AutoTurretModule
    {
        public AntiMissileAutoTurretModule(ModuleObject obj, AutoFireWeaponModule mod) : base(obj, mod, AutoTurretTargetModule.EType.eMissile) 
        {
        }

        /// <summary>
        /// Accepts a missile only if the missile is heading back toward this turret's owner.
        /// </summary>
        protected override bool shouldAttack(ModuleObject missile)
        {
            if (base.shouldAttack(missile))
            {
                Vector3 toMissile = missile.World.Translation;
                toMissile -= owner.World.Translation;
                // Normalising makes the dot product the cosine of the angle between the missile's
                // forward vector and the line from the owner to the missile.
                toMissile.Normalize();

                float dot = Vector3.Dot(toMissile, missile.World.Forward);
                //check if missile is moving towards this ship
                if (dot < -0.95f)
                {
                    return true;
                }
            }

            return false;
        }

    };

    /// <summary>
    /// Uses the default shouldAttack, so any mine that is past its grace period, in range and
    /// inside the arc can be targeted.
    /// </summary>
    class AntiMineAutoTurretModule : AutoTurretModule
    {
        public AntiMineAutoTurretModule(ModuleObject obj, AutoFireWeaponModule mod)
            : base(obj, mod, AutoTurretTargetModule.EType.eMine)
        {
        }

    };

}
