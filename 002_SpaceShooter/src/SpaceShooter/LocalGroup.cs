/*
 * Keeps a list of members, each an object id with its state machine and group module. Adding does
 * not check for duplicates, and removing drops only the first entry with the given id.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
	class LocalGroup
	{
		public void addObject(int obj, StateMachineModule stateMachine, LocalGroupModule groupModule)
		{
			GroupItem item = new GroupItem();
			item.id = obj;
			item.stateMachine = stateMachine;
            item.groupModule = groupModule;

			group.Add(item);
		}

		public void removeObject(int obj)
		{
			foreach (GroupItem item in group)
			{
				if ( item.id == obj )
				{
					// Breaking straight after Remove stops the foreach from going on over a list
					// that has changed.
					group.Remove(item);
					break;
				}
			}
		}

		public List<GroupItem> Group
		{
			get { return group; }
		}

		private List<GroupItem> group = new List<GroupItem>(12);

		public class GroupItem
		{			
			public StateMachineModule stateMachine;
            public LocalGroupModule groupModule;
            public int id = -1;
		}
	}
}
