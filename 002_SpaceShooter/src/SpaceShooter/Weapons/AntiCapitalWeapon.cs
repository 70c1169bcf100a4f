/*
 * A homing launcher that spawns an anti-capital missile in place of the default homing missile,
 * with no launch angle, and shakes the camera on each launch.
 */
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    internal class AntiCapitalWeapon : HomingMissileLauncher
    {
        public AntiCapitalWeapon(ModuleObject obj, GatherTargetsModule gatherTargetsModule) : base(obj, WeaponTemplate.AntiCapitalTemplate, gatherTargetsModule, Vector2.Zero)
        {
        }

        protected override void createMissile(MyFramework.ModuleObject obj, Microsoft.Xna.Framework.Vector3 localOffset, Microsoft.Xna.Framework.Vector2 angle, int targetId, Microsoft.Xna.Framework.Vector3 targetOffset)
        {
            Matrix mat = obj.World;
            // localOffset arrives from HomingMissileLauncher.Fire already rotated by the ship with
            // its translation zeroed, so adding it to the ship position gives the world launch
            // point.
            Vector3 trans = mat.Translation + localOffset;
            mat.Translation = trans;

            ObjectFactory.instance.CreateAntiCapitalMissile(mat, obj, targetId, targetOffset);
            // The shake is never made persistent, so CameraShake drops it after one second.
            CameraShake.instance.AddGlobalShake(1.0f, 75, 0.005f);
        }
    }
}
