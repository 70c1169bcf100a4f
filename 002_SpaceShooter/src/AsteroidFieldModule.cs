/*
 * Keeps an asteroid field around the camera. The constructor fills a 6x6x6 grid centred on the
 * owner, spaced by the galaxy's density distance and jittered slightly. Each frame, any asteroid
 * that falls too far behind the camera is moved forward by the grid's full depth, so the field
 * seems endless along the view direction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using static SpaceShooter.Particles;

namespace SpaceShooter
{
    class AsteroidFieldModule : ProcessModule
    {
        const float density = 6;
        float distance = 20;
        Vector3 currentPos = Vector3.Zero;
        /// <summary>
        /// Size is density per axis, giving 216 asteroids; Process also uses density as the wrap
        /// depth.
        /// </summary>
        ModuleObject[,,] asteroids = new ModuleObject[(int)density, (int)density, (int)density];

        public AsteroidFieldModule(ModuleObject obj, Universe.Galaxy galaxy) : base(obj)
        {
            distance = galaxy.asteroidDensityDist;
            int counter = 1;
            // Coordinates run -2.5 to 2.5 in six steps of 1, so the grid is centred on the owner
            // and spans 5 * distance per axis.
            float z = -2.5f;
            for (int iz = 0; iz < density; iz++)
            {
                float y = -2.5f;
                for (int iy = 0; iy < density; iy++)
                {
                    float x = -2.5f;
                    for (int ix = 0; ix < density; ix++)
                    {
                        Vector3 pos = obj.World.Translation;
                        pos += new Vector3(x * distance, y * distance, z * distance);
                        pos += Rand.instance.Vector3(-5, 5);

                        asteroids[ix, iy, iz] = ObjectFactory.instance.CreateAsteroid(pos, counter, galaxy.asteroidSize);

                        // Cycles 1 through 8 over consecutive asteroids before being passed to
                        // CreateAsteroid.
                        counter++;
                        if (counter > 8)
                            counter = 1;

                        x++;
                    }
                    y++;
                }
                z++;
            }
        }

        public override void Init()
        {
            base.Init();
        }

        void updateSegment(Vector3 newArea)
        {

        }

        public override void Process(float time)
        {
            base.Process(time);

            Matrix world = scene.CameraData.World;
            Matrix inverseWorld = world;
            inverseWorld = Matrix.Invert(inverseWorld);

            Color col = new Color(Universe.instance.getCurrentSystemInCurrentCluster().gasColor);
            float maxdist = 3 * distance;

            foreach (ModuleObject it in asteroids)
            {
                Vector3 objPos = it.World.Translation;
                // The inverse camera world gives camera-local coordinates; XNA cameras look down
                // -Z, so large positive Z is behind the view.
                Vector3 pos = Vector3.Transform(objPos, inverseWorld);

                bool translate = false;

                if(pos.Z > maxdist)
                {
                    translate = true;
                    // With distance 20, maxdist is 60, and a Z of 65 becomes 65 - 120 = -55 before
                    // conversion back to world space.
                    pos.Z -= density * distance;
                }
                
                if(translate)
                {
                    Matrix mat = it.World;
                    mat.Translation = Vector3.Transform(pos, world);
                    it.World = mat;
                }
            }
        }
    }
}
