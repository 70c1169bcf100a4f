/*
 * Fills a cube around the owner with gas particles and keeps them around the camera. A particle
 * more than 24 units behind the camera in view space is moved 48 units forward. Every particle's
 * colour fades with its view depth. The particles are registered with the shared particle system
 * and removed again in Deinit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MyFramework;

namespace SpaceShooter
{
    class GasModule : ProcessModule
    {
        private float maxdist = 0.0f;

        private List<Particles.Particle> particles = new List<Particles.Particle>(64);

        public GasModule(ModuleObject obj)
            : base(obj)
        {
            float start = -24.0f;
            float end = 24.0f;
            Vector3 extent = new Vector3((float)end, (float)end, (float)end);
            maxdist = extent.Length();

            // Steps of 8 from -24 to 24 give 7 positions per axis, so 343 particles in total. Each
            // is jittered by up to 1 unit per axis.
            for (float z = start; z <= end; z += 8.0f)
            {
                for (float x = start; x <= end; x += 8.0f)
                {
                    for (float y = start; y <= end; y += 8.0f)
                    {
                        Particles.Particle p = new Particles.Particle();
                        p.position = owner.World.Translation;
                        p.position += new Vector3(y, x, z);
                        p.position += Rand.instance.Vector3(-1.0f, 1.0f);

                        p.lifetime = -1.0f;
                        p.timeout = -1.0f;
                        p.size = 8.0f + Rand.instance.Float(2.0f, 7.0f);

                        p.angle = Rand.instance.Float(0.0f, (float)Math.PI);
                        p.rotateSpeed = Rand.instance.Float(-0.075f, 0.075f);

                        p.startColor = new Microsoft.Xna.Framework.Color(Universe.instance.getCurrentSystemInCurrentCluster().gasColor);

                        particles.Add(p);

                        Particles.instance.AddParticle(p, "gas03");
                    }
                }
            }
        }

        public override void Deinit()
        {
            base.Deinit();

            foreach (Particles.Particle p in particles)
            {
                Particles.instance.RemoveParticle(p);
            }

            particles.Clear();
        }

        public override void Process(float time)
        {
            base.Process(time);

            Matrix cameraMtx = scene.CameraData.World;
            Matrix inverseCamera = Matrix.Invert(cameraMtx);

            Vector3 c = Universe.instance.getCurrentSystemInCurrentCluster().gasColor;

            for (int i = 0; i < particles.Count; ++i)
            {
                // This moves the particle into the camera's space, where positive Z lies behind a
                // camera looking down -Z, as XNA cameras do.
                Vector3 position = Vector3.Transform(particles[i].position, inverseCamera);

                // Wraps particles that fall more than 24 behind: z 25 becomes -23. The particle
                // then goes back to world space with a new angle, spin and size, so the repeat is
                // not obvious.
                if (position.Z > 24)
                {
                    position.Z -= 48;

                    particles[i].position = Vector3.Transform(position, cameraMtx);

                    particles[i].angle = Rand.instance.Float(0.0f, (float)Math.PI);
                    particles[i].rotateSpeed = Rand.instance.Float(-0.075f, 0.075f);
                    particles[i].size = 8.0f + Rand.instance.Float(2.0f, 7.0f);
                }
                
                // Brightness follows a triangle over depth, clamped at 24: zero at the camera,
                // full at 12, and zero at 24 and beyond. Depth 6 gives half brightness, and depth
                // 18 gives 1 - 6/12, also half.
                float checkDist = Math.Abs(position.Z);
                Vector3 col = c;
                
                checkDist = MathHelper.Min(24, checkDist);

                float fadeDist = 12.0f;
                if (checkDist > fadeDist)
                {
                    col *= 1.0f - (checkDist - fadeDist) / (fadeDist);
                }
                else
                {
                    col *= checkDist / fadeDist;
                }

                particles[i].startColor = new Microsoft.Xna.Framework.Color(col);
        
            }
		}
	}
}
