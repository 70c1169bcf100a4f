/*
 * After an optional initial delay, repeatedly fades slot 0 of a mesh module's diffuse color from
 * maxColor down to minColor over each pulse period, then jumps back to maxColor and starts again.
 * SetTimings sets the delay and the period; without it there is no delay and the period is one
 * second. Process has to be called once per frame with the elapsed time.
 */
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
    class PulseMeshColorModule : ProcessModule
    {
        MeshesModule module;
        Vector3 color = Vector3.One;
        Vector3 minColor = Vector3.Zero;
        Vector3 maxColor = Vector3.One;
        float intialDelay = 0f;
        float frequency = 1f;
        float timeout = 1f;

        public PulseMeshColorModule(ModuleObject obj, MeshesModule mod, Vector3 min, Vector3 max)
            :base(obj)
        {
            module = mod;
            minColor = min;
            maxColor = max;
        }

        public void SetTimings(float initial, float pulse)
        {
            intialDelay = initial;
            frequency = pulse;
            timeout = pulse;
        }

        bool processIntialDelay(float time)
        {
            if (intialDelay > 0f)
            {
                intialDelay -= time;
            }
            return intialDelay > 0f;
        }


        public override void Process(float time)
        {
            base.Process(time);

            if (processIntialDelay(time))
            {
                return;
            }

            timeout -= time;


            if (timeout < 0f)
            {
                timeout = frequency;
            }

            // The fraction falls from 1 to 0 as timeout counts down, so the color moves from
            // maxColor toward minColor; for example, with frequency 2 and timeout 0.5, per is
            // 0.25.
            float per = timeout / frequency;

            Vector3 tempColor = Vector3.Lerp(minColor, maxColor, per);
            module.setDiffuseColor(0, tempColor);

        }
    }
}
