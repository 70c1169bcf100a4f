/*
 * Marks an object as something ship AI can target, and lets the target itself decide whether a
 * given kind of attacker goes after it. Each instance joins a shared static list on Init and
 * leaves it on Deinit. PickTargetModule walks that list, asks CanBeTargetFor and ShouldAttack with
 * its own attacker type, id and rating, and calls the notification hooks to report scans, attacks,
 * withdrawals and lost contact. Subclasses hold the rules for military, rogue military, escort and
 * alien ships, the player's ship and the player's disguised ship. The player's variants turn those
 * notifications into HUD text, alarms and sounds.
 */
using System.Collections.Generic;
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    class DynamicTargetModule : Module
    {
        /// <summary>
        /// Shared by all instances. An object is a candidate for target scans only while its module
        /// sits here, between Init and Deinit.
        /// </summary>
        private static List<DynamicTargetModule> list = new List<DynamicTargetModule>();

        public static List<DynamicTargetModule> List
        {
            get
            {
                return list;
            }
        }

        public DynamicTargetModule(ModuleObject obj) : base(obj)
        {
        }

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
        /// An object is never its own target; the attacker id is compared with this owner's id.
        /// </summary>
        public virtual bool CanBeTargetFor(int attacker)
        {
            if (attacker == Owner.Id)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asked of the target, with the attacker's type, id and rating. By default military and
        /// random attackers hold off. Pirates and any other type attack, unless this object's id is
        /// a current objective.
        /// </summary>
        public virtual bool ShouldAttack(PickTargetModule.EType type, int otherId, float rating)
        {
            switch (type)
            {
                case (PickTargetModule.EType.eMilitary):
                case (PickTargetModule.EType.eRandom):
                    {
                        return false;
                    }
                case (PickTargetModule.EType.ePirate):
                default:
                    {
                        if (PersistentData.instance.IsObjective(owner.Id))
                            return false;
                        return true;
                    }
            }
        }

        /// <summary>
        /// The notification hooks are no-op defaults, so ships that do not override them ignore
        /// scans, attacks and withdrawals.
        /// </summary>
        public virtual void BeingScanned(PickTargetModule.EType type, float textTimeout)
        {
        }

        public virtual void BeingAttacked(PickTargetModule.EType type)
        {
        }

        public virtual void BeingLeft(PickTargetModule.EType type)
        {
        }

        public virtual void BeingBrokenOff(PickTargetModule.EType type)
        {

        }

        public virtual void Attacked(PickTargetModule.EType type)
        {
        }
    }

    /// <summary>
    /// Military ships are attacked by military ships only when war data marks the two as enemies.
    /// Dragons leave them alone, and every other case follows the base rules.
    /// </summary>
    class MilitaryShipDynamicTargetModule : DynamicTargetModule
    {
        public MilitaryShipDynamicTargetModule(ModuleObject obj) : base(obj)
        {
        }

        public override bool ShouldAttack(PickTargetModule.EType type, int otherId, float rating)
        {
            switch (type)
            {
                case (PickTargetModule.EType.eMilitary):
                    {
                        // A military attacker that is not an enemy, or any military attacker when
                        // there is no war data, breaks out to the base rule, which returns false
                        // for military.
                        if (SpaceScene.spaceScene.WarData != null && SpaceScene.spaceScene.WarData.IsEnemy(owner.Id, otherId))
                            return true;
                        break;
                    }
                case (PickTargetModule.EType.eDragon):
                    {
                        return false;
                    }
            }

            return base.ShouldAttack(type, otherId, rating);
        }
    }

    /// <summary>
    /// Rogue military ships never attack each other. Other attackers use the base rules, so pirates
    /// attack unless the ship is an objective.
    /// </summary>
    class RogueMilitaryShipDynamicTargetModule : DynamicTargetModule
    {
        public RogueMilitaryShipDynamicTargetModule(ModuleObject obj)
            : base(obj)
        {
        }

        public override bool ShouldAttack(PickTargetModule.EType type, int otherId, float rating)
        {
            switch (type)
            {
                case (PickTargetModule.EType.eRogueMilitary):
                    return false;
            }

            return base.ShouldAttack(type, otherId, rating);
        }
    }

    /// <summary>
    /// Escorted ships are always attacked by pirates and dragons. Military, rogue military or alien
    /// attackers join in only while a purchased escort objective with a target uses the matching
    /// warp-in response; anything else leaves the escort alone.
    /// </summary>
    class EscortDynamicTargetModule : DynamicTargetModule
    {
        public EscortDynamicTargetModule(ModuleObject obj)
            : base(obj)
        {
        }

        public override bool ShouldAttack(PickTargetModule.EType type, int otherId, float rating)
        {
            switch (type)
            {
                case (PickTargetModule.EType.ePirate):
                case (PickTargetModule.EType.eDragon):
                    return true;
            }
            
            // Pirates and dragons were answered above; this loop looks for an escort objective
            // that brings in another faction.
            foreach (LocalObjectives.PurchasedItem item in PersistentData.instance.Objectives)
            {
                EscortTemplate template = item.GetEscortTemplate();
                if (template == null)
                    continue;
                    
                int target = item.GetTarget();
                // Only escort objectives with a non-negative target count. A military warp-in
                // escort makes both military and rogue military attackers return true; an alien
                // warp-in escort does so only for aliens.
                if (target >= 0)
                {
                    if (template.warpInResponseType == CharacterResponses.EResponse.EEscortWarpInMilitary)
                    {
                        switch (type)
                        {
                            case (PickTargetModule.EType.eMilitary):
                            case (PickTargetModule.EType.eRogueMilitary):
                                {
                                    return true;
                                }
                        }
                    }
                    else if (template.warpInResponseType == CharacterResponses.EResponse.EEscortWarpInAlien)
                    {
                        switch (type)
                        {
                            case (PickTargetModule.EType.eAlien):
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Aliens never attack alien ships. Any other attacker type attacks, without the base objective
    /// check.
    /// </summary>
    class AlienShipDynamicTargetModule : DynamicTargetModule
    {
        public AlienShipDynamicTargetModule(ModuleObject obj) : base(obj)
        {
        }

        public override bool ShouldAttack(PickTargetModule.EType type, int otherId, float rating)
        {
            switch (type)
            {
                case (PickTargetModule.EType.eAlien):
                    {
                        return false;
                    }
             }

            return true;
        }
    }

    class MainShipDynamicTargetModule : DynamicTargetModule
    {
        public MainShipDynamicTargetModule(ModuleObject obj) : base(obj)
        {
        }

        /// <summary>
        /// The player's ship cannot be targeted while a docked scene exists; otherwise the base
        /// self-check applies.
        /// </summary>
        public override bool CanBeTargetFor(int attacker)
        {
            if (DockedScene.instance != null)
            {
                return false;
            }
            return base.CanBeTargetFor(attacker);
        }

        /// <summary>
        /// Every caller here uses EMax as the "no response" value, so attacker types that match no
        /// case display nothing.
        /// </summary>
        protected void displayText(CharacterResponses.EResponse response, float initialDelay, HUDTextScene.EAlertType type)
        {
            if (response != CharacterResponses.EResponse.EMax)
            {
                HUDTextScene.instance.addAlertText(response, 2.0f, initialDelay, type);
            }
        }

        /// <summary>
        /// Only military, rogue military, pirate and alien scans produce a message and a sound;
        /// random and dragon scans pass silently. textTimeout is the scan duration chosen by the
        /// scanning ship, so the text is shown with that same timeout.
        /// </summary>
        public override void BeingScanned(PickTargetModule.EType type, float textTimeout)
        {
            string txt = string.Empty;

            switch (type)
            {
                case (PickTargetModule.EType.eMilitary):
                case (PickTargetModule.EType.eRogueMilitary):
                    {
                        txt = "Being scanned by a military scanner...";
                    }
                    break;
                case (PickTargetModule.EType.ePirate):
                    {
                        txt = "Illegal scan detected...";
                    }
                    break;
                case (PickTargetModule.EType.eAlien):
                    {                      
                        txt = "Being scanned by an alien scanner...";
                    }
                    break;
            }
                        
            if (txt != string.Empty)
            {                
                HUDTextScene.instance.addInfoText(txt, textTimeout, PersistentData.instance.UIColor);
                Audio.instance.Play("ui31");
            }
        }

        /// <summary>
        /// Called by an attacker whose state machine has newly taken this ship as its target. The
        /// alarm is queued with a one-second delay, and dragon or random attackers raise none.
        /// </summary>
        public override void Attacked(PickTargetModule.EType type)
        {
            CharacterResponses.EResponse response = CharacterResponses.EResponse.EMax;

            switch (type)
            {
                case (PickTargetModule.EType.eMilitary):
                    {
                        response = CharacterResponses.EResponse.EMilitaryAttacked;
                    }
                    break;
                case (PickTargetModule.EType.eRogueMilitary):
                    {
                        response = CharacterResponses.EResponse.EMilitaryAttacked;
                    }
                    break;
                case (PickTargetModule.EType.ePirate):
                    {
                        response = CharacterResponses.EResponse.EPirateAttacked;
                    }
                    break;
                case (PickTargetModule.EType.eAlien):
                    {
                        response = CharacterResponses.EResponse.EAlienAttacked;
                    }
                    break;
            }

            displayText(response, 1.0f, HUDTextScene.EAlertType.EAlarm);
        }

        /// <summary>
        /// Reported as soon as an attacker's scan decides to attack, with no delay.
        /// </summary>
        public override void BeingAttacked(PickTargetModule.EType type)
        {
            CharacterResponses.EResponse response = CharacterResponses.EResponse.EMax;

            switch (type)
            {
                case (PickTargetModule.EType.eMilitary):
                    {
                        response = CharacterResponses.EResponse.EMilitaryAttackIllegal;
                    }
                    break;
                case (PickTargetModule.EType.eRogueMilitary):
                    {
                        response = CharacterResponses.EResponse.ERogueMilitaryAttack;
                    }
                    break;
                case (PickTargetModule.EType.ePirate):
                    {
                        response = CharacterResponses.EResponse.EPirateAttack;

                            Universe.Galaxy g = Universe.instance.getCurrentSystemInCurrentCluster();
                            // Outside pirate-held or pirate-attacked systems, the message depends
                            // on what the player carries. The first passenger or cargo objective
                            // in the list decides, so a list with cargo before passengers yields
                            // the goods message.
                            if ((g.status != Types.EStatus.EOccupiedPirate) && (g.status != Types.EStatus.EPirateAttack))
                            {
                                foreach (LocalObjectives.PurchasedItem item in PersistentData.instance.Objectives)
                                {
                                    if (item is LocalObjectives.PurchasedPassengers)
                                    {
                                        response = CharacterResponses.EResponse.EPiratePassangers;
                                        break;
                                    }
                                    else if (item is LocalObjectives.PurchasedCargo)
                                    {
                                        response = CharacterResponses.EResponse.EPirateGoods;
                                        break;
                                    }
                                }
                            }
                    }
                    break;
                case (PickTargetModule.EType.eAlien):
                    {
                        response = CharacterResponses.EResponse.EAlienAttack;
                    }
                    break;
            }

            displayText(response, 0.0f, HUDTextScene.EAlertType.EAlarm);
        }

        

        public override void BeingLeft(PickTargetModule.EType type)
        {
            CharacterResponses.EResponse response = CharacterResponses.EResponse.EMax;

            switch (type)
            {
                case (PickTargetModule.EType.ePirate):
                    {
                        response = CharacterResponses.EResponse.EPirateLeave;
                    }
                    break;
                case (PickTargetModule.EType.eMilitary):
                case (PickTargetModule.EType.eRogueMilitary):
                    // Military ships that withdraw inside a system at war use a separate message.
                    if (Universe.instance.getCurrentSystemInCurrentCluster().status == Types.EStatus.EWar)
                    {
                        response = CharacterResponses.EResponse.EMilitaryLeaveWarZone;
                    }
                    else
                    {
                        response = CharacterResponses.EResponse.EMilitaryLeave;
                    }
                    break;
                case (PickTargetModule.EType.eAlien):
                    {
                        response = CharacterResponses.EResponse.EAlienLeave;
                    }
                    break;
            }

            displayText(response, 0.0f, HUDTextScene.EAlertType.ENormal);
        }

        /// <summary>
        /// Sent when the attacker gives up contact. Rogue and regular military share one message.
        /// </summary>
        public override void BeingBrokenOff(PickTargetModule.EType type)
        {
            CharacterResponses.EResponse response = CharacterResponses.EResponse.EMax;

            switch (type)
            {
                case (PickTargetModule.EType.ePirate):
                    {
                        response = CharacterResponses.EResponse.EPirateOutOfRange;
                    }
                    break;
                case (PickTargetModule.EType.eMilitary):
                case (PickTargetModule.EType.eRogueMilitary):
                    response = CharacterResponses.EResponse.EMilitaryOutOfRange;
                    break;
                case (PickTargetModule.EType.eAlien):
                    {
                        response = CharacterResponses.EResponse.EAlienOutOfRange;
                    }
                    break;
            }
            displayText(response, 0.0f, HUDTextScene.EAlertType.ENormal);
        }

        /// <summary>
        /// Military attack only over illegal goods. Pirates always attack in pirate-occupied or
        /// pirate-attacked systems, otherwise by risk. Rogue military attack in rogue-governed
        /// systems, or over illegal or any risky goods. Aliens attack only in alien-occupied
        /// systems, dragons once any dragon has been killed, and random ships never.
        /// </summary>
        public override bool ShouldAttack(PickTargetModule.EType type, int otherId, float rating)
        {
            switch (type)
            {
                case (PickTargetModule.EType.eMilitary):
                    {
                        return PersistentData.instance.IsCarryingAnythingIllegal();
                    }
                case (PickTargetModule.EType.ePirate):
                    {
                        Universe.Galaxy g = Universe.instance.getCurrentSystemInCurrentCluster();
                        if ((g.status == Types.EStatus.EOccupiedPirate) || (g.status == Types.EStatus.EPirateAttack))
                        {
                            return true;
                        }
                        // The threshold falls as the pirate's rating rises. For example, rating
                        // 0.25 passes 0.75 and rating 1.0 passes 0.0.
                        return PersistentData.instance.IsCarryingAnythingRisky(1.0f - rating);
                    }
                case (PickTargetModule.EType.eRogueMilitary):
                    {
                        if (Universe.instance.getCurrentSystemInCurrentCluster().government == Types.EGovernment.ERogueMilitary)
                        {
                            return true;
                        }
                        else if(PersistentData.instance.IsCarryingAnythingIllegal())
                        {
                            return true;
                        }
                        else if(PersistentData.instance.IsCarryingAnythingRisky(0.0f))
                        {
                            return true;
                        }                        
                    }
                    // Reached only when none of the rogue checks hold, and ends at return false.
                    break;
                case (PickTargetModule.EType.eAlien):
                    {
                        Universe.Galaxy g = Universe.instance.getCurrentSystemInCurrentCluster();
                        return (g.status == Types.EStatus.EOccupiedAlien);
                    }
                case (PickTargetModule.EType.eDragon):
                    {
                        return PersistentData.instance.killedAnyDragon();
                    }
            }
            return false;
        }
    }

    /// <summary>
    /// The player's ship while disguised as the given faction. It keeps the docked rule, the scan
    /// messages and the Attacked alarm of the player's ship, but replaces the attack rules and the
    /// attacked and withdrawal messages.
    /// </summary>
    class DisguiseDynamicTargetModule : MainShipDynamicTargetModule
    {
        PickTargetModule.EType disguise;

        public DisguiseDynamicTargetModule(ModuleObject obj, PickTargetModule.EType disguiseType)
            : base(obj)
        {
            disguise = disguiseType;
        }

        /// <summary>
        /// Only the imitated faction holds off. Every other attacker type attacks regardless of
        /// cargo or system status.
        /// </summary>
        public override bool ShouldAttack(PickTargetModule.EType type, int otherId, float rating)
        {
            if (type == disguise)
                return false;

            return true;
        }

        public override void BeingAttacked(PickTargetModule.EType type)
        {
            CharacterResponses.EResponse response = CharacterResponses.EResponse.EMax;

            switch (type)
            {
                case (PickTargetModule.EType.eMilitary):
                    {
                        // Any disguise other than pirate is treated as alien when picking the
                        // message.
                        if (disguise == PickTargetModule.EType.ePirate)
                        {
                            response = CharacterResponses.EResponse.EMilitaryAttackPirate;
                        }
                        else
                        {
                            response = CharacterResponses.EResponse.EMilitaryAttackAlien;
                        }
                    }
                    break;
                case (PickTargetModule.EType.ePirate):
                    {
                        if (disguise == PickTargetModule.EType.ePirate)
                        {
                            response = CharacterResponses.EResponse.EPirateAttackPirate;
                        }
                        else
                        {
                            response = CharacterResponses.EResponse.EPirateAttackAlien;
                        }
                    }
                    break;
                case (PickTargetModule.EType.eAlien):
                    {
                        if (disguise == PickTargetModule.EType.ePirate)
                        {
                            response = CharacterResponses.EResponse.EAlienAttackPirate;
                        }
                        else
                        {
                            response = CharacterResponses.EResponse.EAlienAttackAlien;
                        }
                    }
                    break;
            }

            displayText(response, 0.0f, HUDTextScene.EAlertType.EAlarm);
        }

        public override void BeingLeft(PickTargetModule.EType type)
        {
            CharacterResponses.EResponse response = CharacterResponses.EResponse.EMax;

            // Only pirate and alien withdrawals produce a message, and neither depends on the
            // disguise worn. Military departures show nothing.
            switch (type)
            {
                case (PickTargetModule.EType.ePirate):
                    {
                        response = CharacterResponses.EResponse.EPirateLeavePirate;
                    }
                    break;
                case (PickTargetModule.EType.eAlien):
                    {
                        response = CharacterResponses.EResponse.EAlienLeavePirate;
                    }
                    break;
            }

            displayText(response, 0.0f, HUDTextScene.EAlertType.ENormal);
        }
    }
}
