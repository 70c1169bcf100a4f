/*
 * Deals a fixed amount of damage of the chosen type when it hits a hull. The hit uses the owner's
 * position and facing, and the parent object id is passed along with it. Geometry that belongs to
 * that parent is never hit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MyFramework;

namespace SpaceShooter
{
    class DamageCollisionModule : CollisionModule
    {
        private HullModule.EDamageType damageType = HullModule.EDamageType.EWeapon;

        public DamageCollisionModule(ModuleObject obj, HullModule.EDamageType damage, int parent) : base(obj, parent)
        {
            damageType = damage;
        }

        protected HullModule.EDamageType DamageType
        {
            get { return damageType; }
        }

        protected virtual int Damage
        {
            get { return 10; }
        }

        public override void Collision(HullModule otherHull)
        {
            otherHull.DoDamage(Damage, DamageType, owner.World.Translation, owner.World.Forward, parentObject);
        }

        public override bool canIntersect(GeometryModule mod)
        {
            // Besides the base check, this skips the parent's own geometry, so a shot cannot hit
            // the object that launched it.
            return base.canIntersect(mod) && ( parentObject != mod.Owner.Id );
        }
    }
}
