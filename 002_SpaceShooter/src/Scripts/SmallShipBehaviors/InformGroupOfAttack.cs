/*
 * Group holds a formation's members, each with its state machine, offset and object id, and can
 * drop members whose objects no longer exist. When InformGroupOfAttack runs, it prunes the group
 * first. It then gives every other member this ship's target, switches each one to "attacktarget"
 * and succeeds.
 */
using MyFramework;
using System;
using System.Collections.Generic;

namespace SpaceShooter
{
    class Group
    {
        public class Item
        {
            public StateMachineModule module;
            public Microsoft.Xna.Framework.Vector3 offset = Microsoft.Xna.Framework.Vector3.Zero;

            public int id = -1;
        }

        List<Item> group = new List<Item>();

        public Group(List<Item> list)
        {
            // The list is held by reference, so pruning also removes entries from the caller's
            // list.
            group = list;
        }

        public List<Item> Items
        {
            get { return group; }
        }

        public void removeDeadMembers()
        {
            // Dead members are collected first and removed afterwards, because removing from a
            // List during foreach throws.
            List<Item> deadMembers = new List<Item>(group.Count);
            foreach (Item i in group)
            {
                if (ModuleObject.GetObject(i.id) == null)
                {
                    deadMembers.Add(i);
                }
            }

            foreach (Item i in deadMembers)
            {
                group.Remove(i);
            }
        }
    }

    class InformGroupOfAttack : StateMachineModule.State
    {
        private Group group;

        public InformGroupOfAttack(string n, string s, string f, List<Group.Item> list)
            : base(n, s, f)
        {
            group = new Group(list);
        }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            group.removeDeadMembers();
            foreach (Group.Item i in group.Items)
            {
                // The ship running this state is skipped, so it does not restart its own state.
                if (i.id != data.obj.Id)
                {
                    i.module.Data.target = data.target;
                    i.module.setState("attacktarget");
                }
            }

            return EProcessType.ESuccess;
        }
    }
}
