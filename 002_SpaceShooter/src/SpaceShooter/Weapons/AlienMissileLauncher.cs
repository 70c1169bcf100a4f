/*
 * Fires an alien missile from an offset on the firing ship, passing the stored rating and the
 * target id to the object factory, then lets the base class play the firing sound.
 */
using Microsoft.Xna.Framework;
using MyFramework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    internal class AlienMissileLauncher : Weapon
    {
        private float rating;

        public AlienMissileLauncher(ModuleObject obj, float rating) : base(WeaponTemplate.AlienMissileLauncherTemplate)
        {
            this.rating = rating;
        }

        public override void Fire(ModuleObject obj, Vector3 offset, Vector3 targetPos, int targetId)
        {
            Matrix mat = obj.World;
            Vector3 trans = Vector3.Transform(offset, mat);
            mat.Translation = trans;

            // The active scene is set just around the factory call and cleared afterwards, so the
            // missile is created in the space scene.
            Scene.activeScene = SpaceScene.spaceScene;
            ObjectFactory.instance.CreateAlienMissile(mat, obj, targetId, rating);
            Scene.activeScene = null;

            base.Fire(obj, offset, targetPos, targetId);
        }
    }
}
