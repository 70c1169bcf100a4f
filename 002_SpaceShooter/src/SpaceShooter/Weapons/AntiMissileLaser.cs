/*
 * A short laser that does no hull damage: it remembers one target object, stretches the beam to
 * reach it, and removes it with a missile-destroyed explosion when the beam's fade timer ends.
 */
using Microsoft.Xna.Framework;
using MyFramework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    internal class AntiMissileLaser : Laser
    {
        private int currentTarget = -1;

        public AntiMissileLaser(WeaponTemplate template, ModuleObject obj, Color innerCol) : base(template, obj, innerCol, 0.2f, false, false)
        {
            fadeTime = 0.2f;
        }

        protected override void timerComplete()
        {
            base.timerComplete();

            // The target is looked up again when the timer ends; if it is already gone nothing
            // explodes, and currentTarget is reset either way.
            ModuleObject obj = ModuleObject.GetObject(currentTarget);
            if(obj != null)
            {
                Explosions.instance.MissileDestroyed(obj.World.Translation);
                obj.Remove = true;
            }

            currentTarget = -1;
        }

        protected override void doTargets(ModuleObject obj, Vector3 p1, Vector3 p2, int targetID)
        {
            currentTarget = targetID;
            ModuleObject targetObj = ModuleObject.GetObject(currentTarget);
            if (targetObj != null)
            {
                Vector3 diff = targetObj.World.Translation;
                diff -= p1;
                float length = diff.Length();
                
                // Scale is the share of the full beam length needed to reach the target; e.g. a
                // target 40 units away with beamLength 80 gives 0.5.
                scale = length / beamLength;
            }
        }
    }
}
