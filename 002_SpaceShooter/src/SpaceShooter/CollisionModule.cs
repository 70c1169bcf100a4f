/*
 * Each frame, tests the segment the owner moved along, from last frame's position to the current
 * one, against every registered target. On the first hit, the target is told through Contact with
 * the parent id, and the owner is marked for removal. The target list is static and shared by all
 * instances. canIntersect lets subclasses filter out targets.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
	class CollisionModule : ProcessModule
	{
        protected int parentObject = -1;

        public static List<CollisionModuleTarget> list = new List<CollisionModuleTarget>(32);

		private Vector3 previousPos = Vector3.Zero;

		public CollisionModule(ModuleObject obj, int parent) : base(obj)
		{
			previousPos = obj.World.Translation;
            parentObject = parent;
		}

		public override void Process(float time)
		{
			base.Process(time);
            
			Vector3 newPos = Vector3.Zero;
            foreach (CollisionModuleTarget target in list)
            {
                if (canIntersect(target.GeometryModule) == true)
                {
                    if (target.GeometryModule.Intersects(previousPos, owner.World.Translation, ref newPos) == true)
                    {
                        target.GeometryModule.Contact(this, parentObject);
                        owner.Remove = true;
                        return;
                    }
                }
            }

			// This is only updated when nothing was hit, so the next test covers exactly the next
			// frame's motion.
			previousPos = owner.World.Translation;
		}

		public virtual void Collision(HullModule otherHull)
		{
			// nothing.
		}

        public virtual bool canIntersect(GeometryModule mod)
        {
            if ( owner.Id == mod.Owner.Id )
            {
                return false;
            }

            return true;
        }
	}
}
