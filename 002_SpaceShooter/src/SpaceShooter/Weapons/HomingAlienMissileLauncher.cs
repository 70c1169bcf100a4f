/*
 * Fires an alien missile with a fixed rating of 1.3 at the first target gathered by the module;
 * the target id passed to Fire is only handed on to the base class.
 */
using Microsoft.Xna.Framework;
using MyFramework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    internal class HomingAlienMissileLauncher : Weapon
    {
        GatherTargetsModule module;
        Vector2 angle = Vector2.Zero;

        public HomingAlienMissileLauncher(ModuleObject obj, GatherTargetsModule mod, Vector2 a) : base(WeaponTemplate.HomingAlienMissileLauncherTemplate)
        {
            module = mod;
            angle = a;
        }

        public override void Fire(ModuleObject obj, Vector3 offset, Vector3 targetPos, int targetId)
        {
            Matrix mat = obj.World;
            Vector3 trans = Vector3.Transform(offset, mat);
            mat.Translation = trans;

            GatherTargetsModule.Item item = module.getFirstItem();
            // Stays -1 when the gather module has no item, so the missile is created without a
            // target id.
            int id = -1;

            if (item != null)
            {
                id = item.obj.Id;
            }

            Scene.activeScene = SpaceScene.spaceScene;
            ObjectFactory.instance.CreateAlienMissile(mat, obj, id, 1.3f);
            Scene.activeScene = null;

            base.Fire(obj, offset, targetPos, targetId);
            
        }
    }
}
