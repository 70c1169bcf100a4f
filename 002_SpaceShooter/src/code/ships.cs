/*
 * Hull modules that turn damage into effects and behaviour. SmallShipHullModule plays hit effects,
 * marks the owner for removal at zero health, and retargets its state machine when the attacker
 * matters. CapitalShipHullModule takes damage only from anti-capital weapons and reports objective
 * health. EscortHullModule raises alerts when health crosses thresholds.
 */
using System;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    class SmallShipHullModule : HullModule
    {
        protected StateMachineModule stateMachine;
        private MeshWobbleModule meshWobbleModule;

        /// <summary>
        /// EMax serves as "no response set"; only the setter below changes it.
        /// </summary>
        private CharacterResponses.EResponse collisionResponse = CharacterResponses.EResponse.EMax;

        public SmallShipHullModule(ModuleObject obj, Int32 max, StateMachineModule sm, MeshWobbleModule mw)
            : base(obj, max)
        {
            stateMachine = sm;
            meshWobbleModule = mw;
        }
        public CharacterResponses.EResponse CollisionResponse
        {
            set { collisionResponse = value; }
        }
        public override void doDamageFX(Int32 amount, Vector3 pos, Vector3 dir)
        {
            if (amount > 0 && base.Health > 0)
            {
                // Example: 30 of 40 health left gives 1 - 0.75 = 0.25 lost.
                Explosions.instance.SmallShipHit(pos, dir, owner, meshWobbleModule, 1.0f - ((float)Health / MaxHealth));
            }
        }

        /// <summary>
        /// False without a state machine or when the source is already the target; true for the
        /// main ship, objectives, or enemies in the war data.
        /// </summary>
        private bool shouldReactToDamage(Int32 source)
        {
            if (stateMachine != null)
            {
                if (source == stateMachine.Data.target)
                    return false;
                if (source == MainShip.instance.Id)
                    return true;
                if (SystemObjectiveScene.IsObjective(source))
                    return true;
                if (SpaceScene.spaceScene.WarData != null && SpaceScene.spaceScene.WarData.IsEnemy(owner.Id, source))
                    return true;
            }
            return false;
        }

        public override void DoDamage(Int32 amount, EDamageType type, Vector3 pos, Vector3 dir, Int32 source)
        {
            base.DoDamage(amount, type, pos, dir, source);

            if (Health <= 0)
            {
                owner.Remove = true;
            }
            else if (shouldReactToDamage(source))
            {
                // An idle ship, or any hit from the main ship, switches to the attacker and enters
                // "attacked"; otherwise the source only becomes secondaryTarget.
                if (stateMachine.Data.target < 0 || source == MainShip.instance.Id)
                {
                    // The response alert needs a set response and weapon damage from the main
                    // ship.
                    if (collisionResponse != CharacterResponses.EResponse.EMax && source == MainShip.instance.Id && type == EDamageType.EWeapon)
                    {
                        HUDTextScene.instance.addAlertText(collisionResponse, 2.0f, 0.5f, HUDTextScene.EAlertType.EAlarm);
                    }
                    stateMachine.Data.source = source;
                    stateMachine.Data.target = source;
                    stateMachine.setState("attacked");
                }
                else
                {
                    stateMachine.Data.secondaryTarget = source;
                }
            }
        }
    }

    class CapitalShipHullModule : SmallShipHullModule
    {
        private ShipLauncher shipLauncher;
        private bool m_hiredGunTarget;

        public CapitalShipHullModule(ModuleObject obj, StateMachineModule sm, ShipLauncher sl, bool hiredGunTarget)
            : base(obj, 50, sm, null)
        {
            this.Health = 50;
            m_hiredGunTarget = hiredGunTarget;
            shipLauncher = sl;
            // The launcher stays off until the first damaging hit turns it on in doDamageFX.
            shipLauncher.Active = false;
        }
        /// <summary>
        /// Only anti-capital damage counts; every other type subtracts 0.
        /// </summary>
        protected override Int32 SubtractDamage(Int32 amount, EDamageType type)
        {
            if (type == EDamageType.EAntiCapitalWeapon)
                return base.SubtractDamage(amount, type);
            return 0;
        }
        public override void doDamageFX(Int32 amount, Vector3 pos, Vector3 dir)
        {
            if (amount > 0)
            {
                shipLauncher.Active = true;
                Explosions.instance.CapitalShipDamage(pos);
            }
        }
        public override void DoDamage(Int32 amount, EDamageType type, Vector3 pos, Vector3 dir, Int32 source)
        {
            base.DoDamage(amount, type, pos, dir, source);
            if (m_hiredGunTarget)
                SystemObjectiveScene.instance.Health = (float)Health / MaxHealth;
            if (health <= 0)
                Explosions.instance.CapitalShipDeath(owner);
        }
    }

    class EscortHullModule : SmallShipHullModule
    {
        public EscortHullModule(ModuleObject obj, Int32 max, StateMachineModule sm)
            : base(obj, max, sm, null)
        {
        }
        public override void DoDamage(Int32 amount, EDamageType type, Vector3 pos, Vector3 dir, Int32 source)
        {
            // prev is read before base.DoDamage so threshold crossings can be detected.
            Int32 prev = health;
            // Example: MaxHealth 100 gives mid 50 and min 25. A hit from 60 to 20 crosses both but
            // shows only the mid message because of the else-if chain.
            Int32 mid = (Int32)(MaxHealth * 0.5f);
            Int32 min = (Int32)(MaxHealth * 0.25f);

            base.DoDamage(amount, type, pos, dir, source);
            // A hit from the main ship shows its own alert instead of any threshold message.
            if (source == MainShip.instance.Id)
            {
                HUDTextScene.instance.addAlertText("Dont shoot me!", 4.0f, HUDTextScene.EAlertType.EEscortAlarm);
            }
            else if (prev >= mid && health < mid)
            {
                HUDTextScene.instance.addAlertText("Come on! What am I paying you for?!", 4.0f, HUDTextScene.EAlertType.EEscortAlarm);
            }
            else if (prev >= min && health < min)
            {
                HUDTextScene.instance.addAlertText("Help! They're going to get me!", 4.0f, HUDTextScene.EAlertType.EEscortAlarm);
            }
            if (health <= 0)
            {
                HUDTextScene.instance.addInfoText("Escort lost!", 4.0f, PersistentData.instance.UIColor);
            }
        }
    }
}
