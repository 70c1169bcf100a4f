/*
 * Makes a mesh part blink. The constructor finds the mesh on a named bone, places an orange glow
 * particle at its offset, and hands the particle to a FadingParticleTrackerModule. Each frame, the
 * particle's current start colour is copied onto that mesh's diffuse colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using static SpaceShooter.Particles;

namespace SpaceShooter
{
    class LightFlasherModule : ProcessModule
    {
        MeshesModule meshModule;
        Particle glow;
        int meshIndex;

        private Vector3 offset;
        
        public LightFlasherModule(ModuleObject obj, MeshesModule meshes, string boneName, float index)
            : base(obj)
        {
            offset = Vector3.Zero;

            meshModule = meshes;
            // Fills offset with the bone's position, which the glow tracker below uses.
            meshIndex = meshes.getMesh(0, boneName, ref offset);

            glow = new Particle();
            glow.lifetime = 1000;
            glow.timeout = -1;
            glow.startColor = Color.Orange;
            glow.endColor = Color.Orange;
            glow.size = 0.1f;
            Particles.instance.AddParticle(glow, "missileexhaust");

            FadingParticleTrackerModule mod = new FadingParticleTrackerModule(obj, offset, glow);
            // Index times 0.25 is the last SetInfo argument, so index 2 passes 0.5 and flashers
            // with different indices get different values.
            mod.SetInfo(Color.Black, Color.LightBlue, 2.0f, index * 0.25f);
        }

        public override void Process(float time)
        {
            base.Process(time);

            meshModule.setDiffuseColor(0, meshIndex, glow.startColor.ToVector3());
        }
    }
}
