/*
 * Shows a shield mesh whenever the shield fully absorbs a hit, then fades its diffuse colour from
 * light blue to black over one second. The mesh is hidden when the fade ends or the shield is
 * empty, and regeneration still runs through base.Process afterwards.
 */
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    class ShieldMeshModule : ShieldModule
    {
        readonly MeshesModule shieldMesh;
        float timeout;
        const float meshFadeTimer = 1.0f;
        Vector3 color = Vector3.Zero;

        public ShieldMeshModule(ModuleObject obj, float strength, float regenDelay, MeshesModule mesh)
            : base(obj, strength, regenDelay)
        {
            shieldMesh = mesh;
            shieldMesh.Active = false;
            color = Color.LightBlue.ToVector3();
        }

        protected override void doFX()
        {
            base.doFX();
            // show shield mesh
            shieldMesh.Active = true;
            // The colour is black on the frame of the hit; the next Process call sets the fading
            // colour.
            shieldMesh.setDiffuseColor(0, Vector3.Zero);
            timeout = meshFadeTimer;
        }

        public override void Process(float time)
        {
            if (Percent() == 0.0f)
            {
                timeout = 0;
                shieldMesh.Active = false;
            }
            else if (timeout > 0.0f)
            {
                timeout -= time;
                if (timeout < 0)
                {
                    timeout = 0;
                    shieldMesh.Active = false;
                }
                else
                {
                    // t runs from 1 down to 0; 0.25 s after a hit it is 0.75, giving 75% of light
                    // blue.
                    float t = timeout / meshFadeTimer;
                    Vector3 newColor = color * t;
                    shieldMesh.setDiffuseColor(0, newColor);
                }
            }
            base.Process(time);
        }
    }
}
