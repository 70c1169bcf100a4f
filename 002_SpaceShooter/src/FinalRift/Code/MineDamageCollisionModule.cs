/*
 * Collision damage for mines: each hit deals 40 collision-type damage, the mine explodes when the
 * module is torn down, and static geometry is never tested.
 */
using MyFramework;

namespace SpaceShooter
{
    class MineDamageCollisionModule : DamageCollisionModule
    {
        public MineDamageCollisionModule(
            ModuleObject obj,
            int parent)
            : base(obj, HullModule.EDamageType.ECollision, parent)
        {
        }

        public override void Deinit()
        {
            // The explosion is spawned from the owner before the base teardown runs.
            Explosions.instance.MineDeath(owner);
            base.Deinit();
        }

        protected override int Damage
        {
            get { return 40; }
        }

        public override bool canIntersect(GeometryModule mod)
        {
            if (!base.canIntersect(mod))
            {
                return false;
            }

            // Static geometry is refused even when the base class would allow the test.
            if (mod.Static)
            {
                return false;
            }

            return true;
        }
    }
}
