/*
 * Pins either a whole particle system or a single particle to a point fixed relative to its owner,
 * moving it there each frame. The point is the owner's world transform applied to a local offset.
 * Only the system constructor registers with Particles.instance, but Deinit removes whichever one
 * the module holds. Process ends the tracking by itself once the tracked effect has expired.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using static SpaceShooter.Particles;

namespace SpaceShooter
{
    class ParticleTrackerModule : ProcessModule
    {
        ParticleSystem particleSystem;
        protected Particle particle;
        /// <summary>
        /// Offset in the owner's local space; Process maps it to world space through owner.World.
        /// </summary>
        Vector3 offset = Vector3.Zero;

        public ParticleTrackerModule(ModuleObject obj,Vector3 off,ParticleSystem system) : base(obj)
        {
            particleSystem = system;
            offset = off;
            Particles.instance.AddParticleSystem(particleSystem);
        }

        public ParticleTrackerModule(ModuleObject obj, Vector3 off, Particle partic) : base(obj)
        {
            particle = partic;
            offset = off;
        }

        public override void Deinit()
        {
            base.Deinit();
            if (particleSystem != null)
            {
                Particles.instance.RemoveParticleSystem(particleSystem);
            }
            if(particle!=null)
            {
                Particles.instance.RemoveParticle(particle);
            }
            particleSystem = null;
            particle = null;
        }
        public override void Process(float time)
        {
            base.Process(time);
            // An expired system (lifetime exactly zero) or particle (lifetime below zero) ends
            // tracking. Its field is cleared before Deinit, so Deinit does not ask Particles to
            // remove that expired item.
            if(particleSystem!=null && particleSystem.lifetime==0.0f)
            {
                particleSystem = null;
                Deinit();
                return;
            }
            if(particle!=null && particle.lifetime<0.0f)
            {
                particle = null;
                Deinit();
                return;
            }

            // Recomputed every frame so the effect follows the owner's movement and rotation, e.g.
            // an offset behind the ship stays behind it as it turns.
            Vector3 finalPos = Vector3.Transform(offset, owner.World);
            if(particleSystem!=null)
            {
                particleSystem.position = finalPos;
            }
            if(particle!=null)
            {
                particle.position = finalPos;
            }
        }

    }
}
