/*
 * Launches a capital-ship missile from an offset on the ship, pointed at the target object with a
 * small random angular jitter, inside the space scene.
 */
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    internal class MilitaryCapitalShipMissileLauncher : Weapon
    {
        public MilitaryCapitalShipMissileLauncher(ModuleObject obj) : base(WeaponTemplate.MilitaryCapitalShipMissileLauncherTemplate)
        {
        }

        public override void Fire(ModuleObject obj, Vector3 offset, Vector3 targetPos, int targetId)
        {
            // Precondition: targetId names a live object, since its World is read directly.
            ModuleObject targetObj = ModuleObject.GetObject(targetId);

            Vector3 localOffset = Vector3.Transform(offset, obj.World);

            Vector3 diff = Vector3.Zero;
            diff = targetObj.World.Translation;
            diff -= localOffset;
            diff.Normalize();
            
            // Builds an up vector perpendicular to the aim direction for the look-at; an aim
            // straight up or down leaves the cross product at zero.
            Vector3 rightVector = Vector3.Cross(Vector3.Up, diff);
            Vector3 upVector = Vector3.Cross(diff, rightVector);
            upVector.Normalize();

            Vector3 random = Rand.instance.Vector3(-0.02f, 0.02f);
            Matrix m = Matrix.CreateLookAt(localOffset, targetObj.World.Translation, upVector);

            // A jitter of up to ±0.02 radians per axis is applied in the missile's local frame
            // before the inverted look-at places it in the world.
            m = Matrix.CreateFromYawPitchRoll(random.X, random.Y, random.Z) * Matrix.Invert(m);

            Scene.activeScene = SpaceScene.spaceScene;
            ObjectFactory.instance.CreateMilitaryCapitalShipMissileLauncher(m, obj, targetId);
            Scene.activeScene = null;

            base.Fire(obj, offset, targetPos, targetId);
        }
    }
}
