/*
 * Drops a mine at the firing object's own world transform, ignoring the offset and target, creates
 * it while the space scene is active, then lets the base class play the firing sound.
 */
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    internal class MineLayer : Weapon
    {
        public MineLayer(WeaponTemplate weaponTemplate) : base(weaponTemplate)
        {
        }

        public override void Fire(ModuleObject obj, Vector3 offset, Vector3 targetPos, int targetId)
        {
            Scene.activeScene = SpaceScene.spaceScene;
            ObjectFactory.instance.CreateMine(obj.World, obj);
            Scene.activeScene = null;
            base.Fire(obj, offset, targetPos, targetId);
        }
    }
}
