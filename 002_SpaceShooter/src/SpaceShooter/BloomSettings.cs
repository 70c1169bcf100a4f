/*
 * Holds an immutable set of six bloom post-processing parameters, with one ready-made preset kept
 * in a shared static array that callers can index instead of building their own.
 */
namespace SpaceShooter
{
    public class BloomSettings
    {
        /// <summary>
        /// Arguments follow the constructor's order, so this preset has threshold 0.25, blur 4,
        /// bloom intensity 1.25 and every other value 1.
        /// </summary>
        public static BloomSettings[] PresetSettings = new BloomSettings[]{ new BloomSettings(0.25f, 4f, 1.25f, 1f, 1f, 1f) };
        
        public readonly float BaseIntensity;
        public readonly float BaseSaturation;
        public readonly float BlurAmount;
        public readonly float BloomIntensity;
        public readonly float BloomSaturation;
        public readonly float BloomThreshold;

        public BloomSettings(float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            this.BloomThreshold = bloomThreshold;
            this.BlurAmount = blurAmount;
            this.BloomIntensity = bloomIntensity;
            this.BaseIntensity = baseIntensity;
            this.BloomSaturation = bloomSaturation;
            this.BaseSaturation = baseSaturation;
        }
    }
}
