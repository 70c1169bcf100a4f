/*
 * Gives an AI ship a scan-then-decide targeting loop driven through its state machine's shared
 * data. After a 1.5-second start delay, and while no target is held, each update gathers in-range
 * DynamicTargetModules and counts down each candidate's scan time. It then asks the candidate
 * whether this faction should attack. A yes sets the state machine's target and "attacked" state;
 * a no puts the candidate on an ignore list. While a target is held, candidates are dropped, and
 * the target is notified when an attack starts or changes.
 */
using System;
using System.Collections.Generic;
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    class PickTargetModule : ProcessModule
    {
        public enum EType
        {
            eMilitary,
            ePirate,
            eRandom,
            eAlien,
            eRogueMilitary,
            eDragon
        };

        /// <summary>
        /// Per-candidate scan state; scanTime counts down to zero or below before the decision is
        /// made.
        /// </summary>
        class Item
        {
            public DynamicTargetModule module;
            public int id;
            public float scanTime;
        };

        float range;
        float rating;
        List<Item> items = new List<Item>(12);
        /// <summary>
        /// Removals are gathered here and applied after the loop, since changing items inside its
        /// foreach would throw.
        /// </summary>
        List<Item> toRemove = new List<Item>(12);
        /// <summary>
        /// Ids judged not worth attacking. Nothing in this class removes them, so this module never
        /// scans them again.
        /// </summary>
        List<int> ignores = new List<int>(12);
        bool isAttacking;
        float initialDelay = 1.50f;
        /// <summary>
        /// Together with isAttacking, lets Process notify a target only when an attack starts or
        /// the target changes.
        /// </summary>
        int lastTarget = -1;

        private StateMachineModule stateMachine;
        private EType type = EType.eRandom;

        public PickTargetModule(ModuleObject obj, float dist, float rate, EType t, StateMachineModule module)
            : base(obj)
        {
            range = dist;
            rating = rate;
            type = t;
            stateMachine = module;
        }

        Item getItem(int id)
        {
            foreach (Item item in items)
            {
                if (item.id == id)
                    return item;
            }
            return null;
        }

        public virtual void BreakOffAttack(int id)
        {
            foreach (DynamicTargetModule data in DynamicTargetModule.List)
            {
                if (data.Owner.Id == id)
                {
                    data.BeingBrokenOff(type);
                    break;
                }
            }
        }

        /// <summary>
        /// The default accepts and sets the reply text.
        /// </summary>
        public virtual bool WillAllowSurrender(ref string reply)
        {
            reply = "ok!";
            return true;
        }

        private bool inRange(ModuleObject target)
        {
            Vector3 diff = target.World.Translation;

            diff -= owner.World.Translation;

            // Squared lengths avoid a square root. For example, range 100 accepts squared
            // distances under 10000.
            if (diff.LengthSquared() < range * range)
            {
                return true;
            }
            return false;
        }

        void add(DynamicTargetModule module)
        {
            Item item;

            if (!module.CanBeTargetFor(Owner.Id))
                return;

            // Existing candidates are left untouched, so their scan timers keep running instead of
            // restarting.
            if ((item = getItem(module.Owner.Id)) == null)
            {
                if (ignores.Contains(module.Owner.Id))
                    return;

                if (inRange(module.Owner))
                {
                    item = new Item();
                    item.module = module;
                    item.id = module.Owner.Id;

                    // The default scan takes 4 seconds. It drops to zero, giving a decision in the
                    // same update, in three cases: a military or rogue scanner while the player
                    // wears any disguise; an alien or pirate scanner in a system under alien or
                    // pirate attack; or an alien or pirate scanner in an occupied system while the
                    // player is undisguised.
                    float duration = 4.0f;
                    if (type == EType.eMilitary || type == EType.eRogueMilitary)
                    {
                        if (PersistentData.instance.Disguise != PersistentData.EDisguise.ENone)
                        {
                            duration = 0.0f;
                        }
                    }
                    else if (type == EType.eAlien || type == EType.ePirate)
                    {
                        Universe.Galaxy g = Universe.instance.getCurrentSystemInCurrentCluster();
                        if ((g.status == Types.EStatus.EAlienAttack) || (g.status == Types.EStatus.EPirateAttack))
                        {
                            duration = 0.0f;
                        }
                        else if ((g.status == Types.EStatus.EOccupiedAlien) || (g.status == Types.EStatus.EOccupiedPirate))
                        {
                            if (PersistentData.instance.Disguise == PersistentData.EDisguise.ENone)
                            {
                                duration = 0.0f;
                            }
                        }
                    }

                    // Instant scans skip the being-scanned notice.
                    if (duration > 0.0f)
                    {
                        item.module.BeingScanned(type, duration);
                    }

                    item.scanTime = duration;
                    items.Add(item);
                }
            }
        }

        private void addPotentialTargets()
        {
            foreach (DynamicTargetModule module in DynamicTargetModule.List)
            {
                add(module);
            }
        }

        private void processValidTarget(float time, Item item)
        {
            // The timer runs down before the targetability check. Time therefore still counts
            // while the candidate refuses targeting, for example while the player is docked, and
            // the decision comes at once when it becomes targetable.
            item.scanTime -= time;

            if (!item.module.CanBeTargetFor(Owner.Id))
                return;

            if (item.scanTime <= 0.0f)
            {
                if (item.module.ShouldAttack(type, owner.Id, rating))
                {
                    item.module.BeingAttacked(type);

                    // Within one pass, the first attack-worthy candidate becomes the target and
                    // switches the state machine to "attacked". Later ones in the same pass only
                    // overwrite secondaryTarget, so the last of them wins.
                    if (stateMachine.Data.target < 0)
                    {
                        stateMachine.Data.target = item.id;
                        stateMachine.setState("attacked");
                        return;
                    }
                    else
                    {
                        stateMachine.Data.secondaryTarget = item.id;
                    }
                }
                else
                {
                    // The ignored id is dropped from items on the next processTargets pass.
                    item.module.BeingLeft(type);
                    ignores.Add(item.id);
                }
            }
        }

        private void processTargets(float time)
        {
            ModuleObject obj;

            if (items.Count > 0)
            {
                foreach (Item item in items)
                {
                    obj = ModuleObject.GetObject(item.id);
                    // Candidates whose object is gone or that have left range are dropped. If they
                    // come back in range, add can pick them up again on a later update unless they
                    // are ignored.
                    if ((obj == null) || (!inRange(item.module.Owner)))
                    {
                        toRemove.Add(item);
                        continue;
                    }
                    if (ignores.Contains(item.id))
                    {
                        toRemove.Add(item);
                        continue;
                    }

                    processValidTarget(time, item);
                }

                if (toRemove.Count > 0)
                {
                    foreach (Item item in toRemove)
                    {
                        items.Remove(item);
                    }
                    toRemove.Clear();
                }
            }
        }

        public override void Process(float time)
        {
            if (initialDelay > 0.0f)
            {
                initialDelay -= time;
                return;
            }

            // With a target held, candidates are cleared, so scanning starts afresh with new
            // timers once the target is released.
            if (stateMachine.Data.target >= 0)
            {
                items.Clear();

                // Attacked is sent when an attack starts or the target changes, unless Data.flag
                // is set. The flag is cleared on every update that gets past the start delay.
                if ((!isAttacking) || (lastTarget != stateMachine.Data.target))
                {
                    if (!stateMachine.Data.flag)
                    {
                        foreach (DynamicTargetModule data in DynamicTargetModule.List)
                        {
                            if (stateMachine.Data.target == data.Owner.Id)
                            {
                                data.Attacked(type);
                                break;
                            }
                        }
                    }
                    isAttacking = true;
                }

                lastTarget = stateMachine.Data.target;
                stateMachine.Data.flag = false;
                return;
            }
            else
            {
                isAttacking = false;
                addPotentialTargets();
                processTargets(time);
            }
            // Recording a target picked just now means the next update sees isAttacking true and
            // an unchanged lastTarget. A target chosen by this scan therefore receives
            // BeingAttacked but not Attacked.
            lastTarget = stateMachine.Data.target;
            isAttacking = (stateMachine.Data.target >= 0) ? true : false;
            stateMachine.Data.flag = false;
        }
    }

    class CivilianPickTargetModule : PickTargetModule
    {
        /// <summary>
        /// Has no range, rating or state machine. The empty Process keeps the base loop, which
        /// reads stateMachine.Data, from running.
        /// </summary>
        public CivilianPickTargetModule(ModuleObject obj)
            : base(obj, 0.0f, 0.0f, PickTargetModule.EType.eRandom, null)
        {
        }

        public override void Process(float time)
        {
        }
    }

    class DragonPickTargetModule : PickTargetModule
    {
        public DragonPickTargetModule(ModuleObject obj, float dist, float rate, PickTargetModule.EType t, StateMachineModule module) :
            base(obj, dist, rate, t, module)
        {
        }

        public override void Init()
        {
            base.Init();
            // Exposes the live dragon's module through a static field that Deinit clears; a second
            // dragon's Init would overwrite it.
            instance = this;
        }

        public override void Deinit()
        {
            base.Deinit();
            instance = null;
        }

        /// <summary>
        /// Dragons and aliens refuse surrender. Military and pirate ships accept without touching
        /// reply, unlike the base version, which also sets it.
        /// </summary>
        public override bool WillAllowSurrender(ref string reply)
        {
            return false;
        }


        public static DragonPickTargetModule instance = null;
    }


    class MilitaryPickTargetModule : PickTargetModule
    {
        public MilitaryPickTargetModule(ModuleObject obj, float dist, float rate, PickTargetModule.EType t, StateMachineModule module) :
            base(obj, dist, rate, t, module)
        {
        }

        public override bool WillAllowSurrender(ref string reply)
        {
            return true;
        }
    }

    class PiratePickTargetModule : PickTargetModule
    {
        public PiratePickTargetModule(ModuleObject obj, float dist, float rate, PickTargetModule.EType t, StateMachineModule module) :
            base(obj, dist, rate, t, module)
        {
        }

        public override bool WillAllowSurrender(ref string reply)
        {
            return true;
        }
    }

    class AlienPickTargetModule : PickTargetModule
    {
        public AlienPickTargetModule(ModuleObject obj, float dist, float rate, PickTargetModule.EType t, StateMachineModule module) :
            base(obj, dist, rate, t, module)
        {
        }

        public override bool WillAllowSurrender(ref string reply)
        {
            return false;
        }
    }
}
