/*
 * Launches a homing missile from a point rotated by the firing ship toward the first target
 * gathered by an optional module. Subclasses can replace createMissile to spawn something else.
 */
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{

    internal class HomingMissileLauncher : Weapon
    {
        GatherTargetsModule module;
        Vector2 angle = Vector2.Zero;

        public HomingMissileLauncher(ModuleObject obj, WeaponTemplate weaponTemplate, GatherTargetsModule mod, Vector2 a) : base(weaponTemplate)
        {
            module = mod;
            angle = a;
        }

        protected virtual void createMissile(ModuleObject obj, Vector3 localOffset, Vector2 angle, int targetId, Vector3 targetOffset)
        {
            float speed = 20.0f;
            ObjectFactory.instance.CreateHomingMissile(localOffset, angle, 15.0f, speed, obj, targetId, targetOffset);
        }

        public override void Fire(ModuleObject obj, Vector3 offset, Vector3 targetPos, int targetId)
        {
            Matrix m = obj.World;
            // Zeroing the translation leaves only the ship's rotation, so p is the offset turned
            // to world orientation but still relative to the ship.
            m.Translation = Vector3.Zero;
            Vector3 p = Vector3.Transform(offset, m);

            Scene.activeScene = SpaceScene.spaceScene;
            Vector3 localOffset = Vector3.Zero;

            if (module != null)
            {
                GatherTargetsModule.Item item = module.getFirstItem();
                if (item != null)
                {
                    // Inverting the target's world matrix carries the gathered point into the
                    // target's local space, so the offset is passed relative to the target.
                    Matrix w = Matrix.Invert(item.obj.World);
                    // A gathered target replaces the passed targetId, both for the missile and for
                    // the base Fire call.
                    targetId = item.obj.Id;
                    localOffset = Vector3.Transform(item.pos, w);
                }
            }

            createMissile(obj, p, angle, targetId, localOffset);
            Scene.activeScene = null;

            base.Fire(obj, offset, targetPos, targetId);
        }
    }
}
