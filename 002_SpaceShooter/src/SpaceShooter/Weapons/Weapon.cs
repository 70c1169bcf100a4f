/*
 * Base weapon: holds the template and plays its firing sound on Fire, while Process and StopFiring
 * are empty hooks for subclasses.
 */
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    internal class Weapon
    {
        //weapon info
        WeaponTemplate template;

        public Weapon(WeaponTemplate weaponTemplate)
        {
            template = weaponTemplate;
        }

        public virtual void Fire(ModuleObject obj, Vector3 offset, Vector3 targetPos, int targetId)
        {
            // The sound plays only when the template names one and the shot comes from the main
            // ship; each shot varies the pitch by up to ±0.2 and the volume between 0.9 and 1.0.
            if(template.firingSound != string.Empty && obj.Id == MainShip.instance.Id)
            {
                Audio.SoundInfo info = new Audio.SoundInfo();
                info.pitch = Rand.instance.Float(-0.2f, 0.2f);
                info.volume = Rand.instance.Float(0.9f, 1.0f);
                Audio.instance.Play(template.firingSound, info);
            }
        }

        public virtual void Process(ModuleObject obj, Vector3 offset, Vector3 targetPos, float time)
        {
        }

        public virtual void StopFiring()
        {
        }

        public WeaponTemplate Template
        {
            get { return template; }
        }
    }
}
